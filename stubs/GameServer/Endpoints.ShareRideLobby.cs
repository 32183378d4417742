// Stands in for the game's servers' shared knowledge of a share ride: the room server's lobby asks this server when
// the ride starts (GET lobby/share-rides/{id} → {startAt}, the UTC date of a start the data gives in seconds from
// now), as the real room server reads it from the game's database. 404 for an unknown ride.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapShareRideLobby(IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/lobby/share-rides/{id:int}", (int id) =>
            {
                var ride = store.List("shareRides").OfType<JsonObject>().FirstOrDefault(r => (int)r["id"] == id);
                if (ride == null) return Error(404, "Not Found");
                return Json(new JsonObject { ["startAt"] = ShareRideStart(ride) });
            });
        }

        static string ShareRideStart(JsonObject ride) =>
            (string)ride["startAt"] ?? DateTime.UtcNow.AddSeconds((double)ride["startInSeconds"]).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
    }
}
