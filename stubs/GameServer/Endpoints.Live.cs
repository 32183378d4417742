// Stands in for the game's REST server: the live streams (api/live: {data, total}, their notify, start and end times
// given in the data as seconds from now, their images as this server's addresses) and the VR courses (api/course/vr:
// the courses marked "vr", as the course lists answer them).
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
        static void MapLive(IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/api/live", (HttpRequest request) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var now = DateTime.UtcNow;
                var lives = new JsonArray();
                foreach (var live in store.List("lives").OfType<JsonObject>())
                {
                    var answer = live.DeepClone().AsObject();
                    foreach (var image in new[] { "thumbnail", "notifyImageUrl" })
                        if (live[image] != null) answer[image] = Absolute(request, (string)live[image]);
                    foreach (var (offset, time) in new[] { ("notifyInSeconds", "notifyTime"), ("startInSeconds", "startTime"), ("endInSeconds", "endTime") })
                    {
                        answer[time] = now.AddSeconds((double)live[offset]).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
                        answer.Remove(offset);
                    }
                    lives.Add(answer);
                }
                return Json(new JsonObject { ["data"] = lives, ["total"] = lives.Count });
            });

            app.MapGet("/api/course/vr", (HttpRequest request) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                return Json(new JsonArray(store.List("courses").OfType<JsonObject>()
                    .Where(c => (bool?)c["vr"] == true).Select(c => (JsonNode)CourseAnswer(request, c)).ToArray()));
            });
        }
    }
}
