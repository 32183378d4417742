// Stands in for the game's servers' shared record of rides, as the room server reads it: a ride result by its id
// (rooms/records/{id}, with its rider's name and icon) and a pro ghost by its id (rooms/ghosts/{id}), which the game
// room replays as a ghost or NPC of a training ride.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapRideGhosts(IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/rooms/records/{id:int}", (HttpRequest request, int id) =>
            {
                var result = store.List("results").OfType<JsonObject>().FirstOrDefault(r => (int)r["id"] == id);
                return result == null ? Error(404, "Not Found") : Json(ResultAnswer(request, store, result));
            });
            app.MapGet("/rooms/ghosts/{id:int}", (int id) =>
            {
                var ghost = store.List("ghosts").OfType<JsonObject>().FirstOrDefault(g => (int)g["id"] == id);
                return ghost == null ? Error(404, "Not Found") : Json(ghost.DeepClone());
            });
        }
    }
}
