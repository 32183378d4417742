// Stands in for the game's REST server: the result screen's share image (POST api/players/share-upload, multipart
// "file"). The image is kept in the "shares" list with its rider and name, and the answer (201) carries the address
// the image is kept under, as the client reads it ({url}).
using System;
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapShareUpload(IEndpointRouteBuilder app, Store store)
        {
            app.MapPost("/api/players/share-upload", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files["file"] : null;
                if (file == null || file.Length == 0) return Error(400, "file is required");
                using var bytes = new MemoryStream();
                await file.CopyToAsync(bytes);
                var name = Path.GetFileNameWithoutExtension(file.FileName);
                var shares = store.List("shares");
                lock (shares)
                    shares.Add(new JsonObject
                    {
                        ["userId"] = (int)rider["userId"], ["name"] = name, ["fileName"] = file.FileName,
                        ["file"] = Convert.ToBase64String(bytes.ToArray()),
                    });
                return Json(new JsonObject { ["url"] = Absolute(request, "api/share/" + name) }, 201);
            });
        }
    }
}
