// Stands in for the game's REST server: each course's map file (a course's mapUrl), the CourseData the map screens
// and the ride read, made from the course's points ([latitude, longitude, altitude]) and its places (those with a 360
// image, "image360", are also its PointList, which the VR courses download).
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        // The pace the course video is taken at, which gives each point its video time.
        const double VideoMetresPerSecond = 25 / 3.6;

        static void MapCourseMap(IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/courses/{id:int}/map.json", (HttpRequest request, int id) =>
            {
                var course = Course(store, id);
                if (course == null) return Error(404, "Not Found");
                var geometry = new JsonArray();
                double distance = 0;
                JsonArray last = null;
                foreach (var point in course["points"]?.AsArray().OfType<JsonArray>() ?? Enumerable.Empty<JsonArray>())
                {
                    if (last != null) distance += Metres((double)last[0], (double)last[1], (double)point[0], (double)point[1]);
                    geometry.Add(new JsonObject
                    {
                        ["Latitude"] = (double)point[0], ["Longitude"] = (double)point[1], ["Altitude"] = (double)point[2],
                        ["Distance"] = Math.Round(distance, 1), ["VideoTime"] = Math.Round(distance / VideoMetresPerSecond, 1),
                    });
                    last = point;
                }
                var own = store.List("places").OfType<JsonObject>().Where(p => (int)p["courseId"] == id).ToList();
                var places = new JsonArray(own.Select(p => new JsonObject
                {
                    ["Name"] = (string)p["name"], ["Description"] = (string)p["description"],
                    ["Latitude"] = double.Parse((string)p["latitude"], CultureInfo.InvariantCulture),
                    ["Longitude"] = double.Parse((string)p["longitude"], CultureInfo.InvariantCulture),
                    ["Altitude"] = double.Parse((string)p["altitude"], CultureInfo.InvariantCulture),
                    ["VideoTime"] = (double)p["videoTime"],
                }).ToArray());
                var points = new JsonArray(own.Select((p, i) => (p, i)).Where(x => x.p["image360"] != null).Select(x =>
                {
                    var point = places[x.i].DeepClone().AsObject();
                    point["ImageUrl"] = Absolute(request, (string)x.p["image360"]);
                    return (JsonNode)point;
                }).ToArray());
                return Json(new JsonObject
                {
                    ["CourseInfo"] = new JsonObject
                    {
                        ["ID"] = id.ToString(), ["Name"] = (string)course["name"], ["Overview"] = (string)course["overview"],
                        ["StreamVideo"] = "", ["GeometryList"] = geometry, ["PlaceList"] = places, ["PointList"] = points,
                    },
                });
            });
        }

        /// <summary>The great-circle distance in metres between two latitude/longitude points.</summary>
        static double Metres(double lat1, double lon1, double lat2, double lon2)
        {
            const double radius = 6371000, toRadians = Math.PI / 180;
            var a = Math.Pow(Math.Sin((lat2 - lat1) * toRadians / 2), 2) +
                    Math.Cos(lat1 * toRadians) * Math.Cos(lat2 * toRadians) * Math.Pow(Math.Sin((lon2 - lon1) * toRadians / 2), 2);
            return 2 * radius * Math.Asin(Math.Sqrt(a));
        }
    }
}
