// Stands in for the game's servers' shared record of rides: the room server's game room posts a rider's result at
// the finish (POST rooms/results), as the real room server writes it to the game's database. The record joins the
// "results" list that api/course-player/history and the best results read, with its id, creation time and the
// rider's best time on that course.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapRide(IEndpointRouteBuilder app, Store store)
        {
            app.MapPost("/rooms/results", (JsonObject result) =>
            {
                var results = store.List("results");
                lock (results)
                {
                    var same = results.OfType<JsonObject>().Where(r => (int)r["userId"] == (int)result["userId"] && (int)r["courseId"] == (int)result["courseId"]);
                    result["id"] = results.OfType<JsonObject>().Select(r => (int)r["id"]).DefaultIfEmpty(0).Max() + 1;
                    result["bestTime"] = (int)same.Select(r => (double)r["time"]).Append((double)result["time"]).Min();
                    result["createdAt"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                    results.Add(result);
                    return Json(result.DeepClone());
                }
            });
        }
    }
}
