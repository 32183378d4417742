// Stands in for the game's servers' shared knowledge of a share ride: the room server's lobby asks this server when
// the ride starts (GET lobby/share-rides/{id} → {startAt}), as the real room server reads it from the game's database.
// 404 for an unknown ride.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapShareRideLobby(IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/lobby/share-rides/{id:int}", (int id) =>
            {
                var ride = store.List("shareRides").OfType<JsonObject>().FirstOrDefault(r => (int)r["id"] == id);
                if (ride == null) return Error(404, "Not Found");
                return Json(new JsonObject { ["startAt"] = ride["startAt"]?.DeepClone() });
            });
        }
    }
}
