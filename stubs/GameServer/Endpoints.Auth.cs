// Stands in for the game's REST server: sign-in (api/login checks the password of a seeded or registered
// rider and gives new tokens; a newer sign-in of the same rider makes the older token answer 401).
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        // The texts the client's ErrorResolver knows and leaves to the login screen's own popup.
        const string UserNotExists = "このユーザは存在しません。";
        const string WrongPassword = "ユーザ名またはパスワードは正しくありません。";

        static void MapAuth(IEndpointRouteBuilder app, Store store)
        {
            app.MapPost("/api/login", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var email = (string)body?["email"];
                var rider = store.RiderByEmail(email);
                if (rider == null) return Error(400, UserNotExists);
                if ((string)rider["password"] != (string)body["password"]) return Error(400, WrongPassword);
                return Json(new JsonObject
                {
                    ["access_token"] = store.IssueToken(rider),
                    ["refresh_token"] = Guid.NewGuid().ToString("N"),
                }, 201);
            });
        }

        /// <summary>The request's JSON body as an object; null when it is empty or not an object.</summary>
        static async Task<JsonObject> Body(HttpRequest request)
        {
            try
            {
                return (await JsonNode.ParseAsync(request.Body)) as JsonObject;
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }
    }
}
