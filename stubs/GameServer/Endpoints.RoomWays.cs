// Stands in for the game's servers' shared knowledge of the rides the room server runs, as the real room server reads
// it from the game's database: a share ride's course, host and start (GET rooms/share-rides/{id} → {courseId, hostId, startAt}: the game room's
// course and host, the lobby's count-down) and an event's or race's
// start (GET rooms/courses/{id} → {startDate}, the course lists' UTC date). 404 for an unknown ride or course.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapRoomWays(IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/rooms/share-rides/{id:int}", (int id) =>
            {
                var ride = store.List("shareRides").OfType<JsonObject>().FirstOrDefault(r => (int)r["id"] == id);
                if (ride == null) return Error(404, "Not Found");
                return Json(new JsonObject { ["courseId"] = ride["courseId"]?.DeepClone(), ["hostId"] = ride["hostId"]?.DeepClone(), ["startAt"] = ride["startAt"]?.DeepClone() });
            });
            app.MapGet("/rooms/courses/{id:int}", (HttpRequest request, int id) =>
            {
                var course = Course(store, id);
                if (course == null) return Error(404, "Not Found");
                return Json(new JsonObject { ["startDate"] = CourseAnswer(request, course)["startDate"]?.DeepClone() });
            });
        }
    }
}
