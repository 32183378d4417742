// Stands in for the game's REST server: the course videos a course's resolutions list (videos/{id}/{quality}.mp4),
// bytes of the listed size, sent in pieces at a steady pace as a video host would over a real line.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        const int VideoPiece = 50000;

        static void MapDownload(IEndpointRouteBuilder app, Store store)
        {
            // HEAD answers the size alone (the download list's rows read Content-Length).
            app.MapMethods("/videos/{id:int}/{name}", new[] { "GET", "HEAD" }, async (HttpContext context, int id, string name) =>
            {
                var resolution = store.List("courses").OfType<JsonObject>().Where(c => (int)c["id"] == id)
                    .SelectMany(c => c["resolutions"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
                    .FirstOrDefault(r => (string)r["url"] == "videos/" + id + "/" + name);
                if (resolution == null)
                {
                    await Error(404, "Video not found").ExecuteAsync(context);
                    return;
                }
                var size = (int)resolution["size"];
                context.Response.ContentType = "video/mp4";
                context.Response.ContentLength = size;
                if (HttpMethods.IsHead(context.Request.Method)) return;
                var piece = new byte[VideoPiece];
                try
                {
                    for (var sent = 0; sent < size; sent += VideoPiece)
                    {
                        await context.Response.Body.WriteAsync(piece, 0, System.Math.Min(VideoPiece, size - sent), context.RequestAborted);
                        await context.Response.Body.FlushAsync(context.RequestAborted);
                        await Task.Delay(50, context.RequestAborted);
                    }
                }
                catch (TaskCanceledException) { }
                catch (IOException) { }
            });
        }
    }
}
