// Stands in for the game's REST server: the rank thresholds (api/ranking-point: each rank's symbol and the
// points it starts at) and their count.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapRank(IEndpointRouteBuilder app, Store store)
        {
            // The bare number.
            app.MapGet("/api/ranking-point/count", (HttpRequest request) =>
                store.RiderOf(request) == null ? Unauthorized() : Json(JsonValue.Create(store.List("rankingPoints").Count)));

            app.MapGet("/api/ranking-point", (HttpRequest request, int? take) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var ranks = new JsonArray();
                foreach (var rank in store.List("rankingPoints").OfType<JsonObject>().Take(take ?? int.MaxValue))
                {
                    var answer = rank.DeepClone().AsObject();
                    answer["urlIcon"] = Absolute(request, (string)rank["urlIcon"]);
                    ranks.Add(answer);
                }
                return Json(ranks);
            });
        }
    }
}
