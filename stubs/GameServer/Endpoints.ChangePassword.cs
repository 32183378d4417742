// Stands in for the game's REST server: the signed-in rider's password change (api/change-password), kept in
// memory as the rider's password that api/login checks.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapChangePassword(IEndpointRouteBuilder app, Store store)
        {
            app.MapPost("/api/change-password", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var body = await Body(request);
                if (body == null) return Error(400, "Bad Request");
                // A wrong current password answers the sign-in's text, which the client leaves to the screen's popup.
                if ((string)rider["password"] != (string)body["password"]) return Error(400, WrongPassword);
                rider["password"] = (string)body["newPassword"];
                return Json(new JsonObject(), 201);
            });
        }
    }
}
