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

            // A listed track's file: bytes of a two-second clip (one byte a sample at 44100 Hz).
            app.MapGet("/music/{name}", (string name) =>
                store.List("music").OfType<JsonObject>().Any(m => (string)m["path"] == "music/" + name)
                    ? Results.Bytes(new byte[88200], "audio/mpeg")
                    : Error(404, "Music not found"));
        }
    }
}
