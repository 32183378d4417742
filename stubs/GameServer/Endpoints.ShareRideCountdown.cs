// TEMPORARY (helper H, until the share-ride endpoints of helper G are merged; drop this file then): stands in for
// the game's REST server's share-ride list as the home countdown asks for it (GET api/share-rides?take&status&
// userId&order: the open rides a rider booked, by start) and a ride's booked riders as the lobby lists them
// (GET api/share-ride/{id}/players).
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapShareRideCountdown(IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/api/share-rides", (HttpRequest request, int? take, int? status, int? userId, string order) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var rides = store.List("shareRides").OfType<JsonObject>()
                    .Where(r => status == null || (int)r["status"] == status)
                    .Where(r => userId == null || r["players"].AsArray().Any(p => (int)p["playerId"] == userId))
                    .Select(r =>
                    {
                        var answer = r.DeepClone().AsObject();
                        answer["startAt"] = ShareRideStart(r);
                        answer.Remove("startInSeconds");
                        return answer;
                    });
                rides = order == "desc" ? rides.OrderByDescending(r => (string)r["startAt"]) : rides.OrderBy(r => (string)r["startAt"]);
                return Json(new JsonArray(rides.Take(take ?? int.MaxValue).ToArray<JsonNode>()));
            });

            app.MapGet("/api/share-ride/{id:int}/players", (HttpRequest request, int id) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var ride = store.List("shareRides").OfType<JsonObject>().FirstOrDefault(r => (int)r["id"] == id);
                if (ride == null) return Error(404, "Not Found");
                return Json(new JsonArray(ride["players"].AsArray().Select(p =>
                {
                    var rider = store.Rider((int)p["playerId"]);
                    return (JsonNode)new JsonObject
                    {
                        ["shareRideId"] = id, ["playerId"] = (int)p["playerId"], ["nickname"] = (string)rider["nickname"],
                        ["iconId"] = rider["iconId"]?.DeepClone(), ["iconUrl"] = rider["iconUrl"]?.DeepClone(),
                    };
                }).ToArray()));
            });
        }
    }
}
