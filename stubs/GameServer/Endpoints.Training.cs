// Stands in for the game's REST server: what the training list asks of a course (the training screen's ghosts): the
// course's ride results, fastest first (api/course-player/best-results), and its seeded pro ghosts (api/ghost).
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapTraining(IEndpointRouteBuilder app, Store store)
        {
            // Every ride result of the course, fastest first, each with its rider, under "data".
            app.MapGet("/api/course-player/best-results", (HttpRequest request, int courseId) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var results = store.List("results").OfType<JsonObject>().Where(r => (int)r["courseId"] == courseId)
                    .OrderBy(r => (double)r["time"]).Select(r => ResultAnswer(request, store, r));
                return Json(new JsonObject { ["data"] = new JsonArray(results.ToArray()) });
            });

            // The course's pro ghosts under "data", with their count as "total".
            app.MapGet("/api/ghost", (HttpRequest request, int courseId) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var ghosts = store.List("ghosts").Where(g => (int)g["courseId"] == courseId).Select(g => g.DeepClone()).ToArray();
                return Json(new JsonObject { ["total"] = ghosts.Length, ["data"] = new JsonArray(ghosts) });
            });
        }
    }
}
