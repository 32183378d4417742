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
                var music = new JsonArray();
                foreach (var song in store.List("music").OfType<JsonObject>())
                {
                    var answer = song.DeepClone().AsObject();
                    answer["path"] = Absolute(request, (string)song["path"]);
                    music.Add(answer);
                }
                return Json(music);
            });
        }
    }
}
