// Stands in for the game's REST server: another rider's profile by user id (GET api/players/{id}), as the
// ranking, share rides and training courses open it.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapPlayers(IEndpointRouteBuilder app, Store store)
        {
            // The rider as UserInfo reads it, without the e-mail address; 404 for an unknown id.
            app.MapGet("/api/players/{id:int}", (HttpRequest request, int id) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var rider = store.Rider(id);
                if (rider == null) return Error(404, "Not Found");
                var profile = Profile(rider);
                profile.Remove("email");
                return Json(profile);
            });
        }
    }
}
