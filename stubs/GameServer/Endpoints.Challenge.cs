// Stands in for the game's REST server: the ride's challenges (api/challenge/, paged by "take"): each a course's
// window of video seconds (startTime to endTime) with a target for a field ("speed"), judged by the game once
// ("ONE_TIME") or on average ("AVARAGE"), seeded in the "challenges" list.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapChallenge(IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/api/challenge/", (HttpRequest request, int? take) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var all = store.List("challenges");
                var page = all.Take(take ?? 10).Select(c => c.DeepClone()).ToArray();
                return Json(new JsonObject { ["total"] = all.Count, ["data"] = new JsonArray(page) });
            });
        }
    }
}
