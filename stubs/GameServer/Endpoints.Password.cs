// Stands in for the game's REST server: a forgotten password (api/forgot-password "mails" a code to a rider's
// address; api/reset-password-verify-game?token&email checks that code, which then serves as the reset token;
// PUT api/reset-password?token sets the rider's new password, refused when it is the old one). Pending reset
// tokens and the changed passwords are kept in memory.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapPassword(IEndpointRouteBuilder app, Store store)
        {
            // Verified code -> the address it was mailed to.
            var resetTokens = new Dictionary<string, string>();

            app.MapPost("/api/forgot-password", async (HttpRequest request) =>
            {
                var email = (string)(await Body(request))?["email"];
                if (store.RiderByEmail(email) == null) return Error(400, UserNotExists);
                store.MailCode(email);
                return Json(new JsonObject(), 201);
            });

            app.MapGet("/api/reset-password-verify-game", (string token, string email) =>
            {
                var success = token != null && token == store.MailedCode(email);
                if (success) resetTokens[token] = email;
                return Json(new JsonObject { ["success"] = success });
            });

            app.MapPut("/api/reset-password", async (HttpRequest request, string token) =>
            {
                var password = (string)(await Body(request))?["newPassword"];
                var rider = token != null && resetTokens.TryGetValue(token, out var email) ? store.RiderByEmail(email) : null;
                if (rider == null || password == null || (string)rider["password"] == password)
                    return Json(new JsonObject { ["success"] = false });
                rider["password"] = password;
                resetTokens.Remove(token);
                return Json(new JsonObject { ["success"] = true });
            });
        }
    }
}
