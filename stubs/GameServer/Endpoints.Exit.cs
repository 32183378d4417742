// Stands in for the game's REST server: signing out (api/logout ends the rider's token) and deleting the account
// (api/exit removes the rider and ends its tokens, so it can no longer sign in); both answer 401 without a valid token.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapExit(IEndpointRouteBuilder app, Store store)
        {
            app.MapPost("/api/logout", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                store.RevokeTokens((int)rider["userId"]);
                return Json(new JsonObject(), 201);
            });

            app.MapDelete("/api/exit", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                store.RevokeTokens((int)rider["userId"]);
                store.List("riders").Remove(rider);
                return Json(new JsonObject());
            });
        }
    }
}
