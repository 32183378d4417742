// Stands in for the game's REST server: the music the app may play (api/music/app/all), its files as this
// server's addresses.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapSound(IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/api/music/app/all", (HttpRequest request) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                return Json(WithAddresses(request, store.List("music"), "path"));
            });
        }
    }
}
