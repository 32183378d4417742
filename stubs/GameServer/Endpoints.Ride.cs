// Stands in for the game's servers' shared record of rides: the room server's game room posts a rider's result at
// the finish (POST rooms/results), as the real room server writes it to the game's database. The record joins the
// "results" list that api/course-player/history and the best results read, with its id, creation time and the
// rider's best time on that course, and adds to the rider's totals that api/profile gives (totalDistance, totalTime,
// totalCalories and total's today, weekly, monthly and total figures).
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
        /// <summary>The periods of a rider's `total` records, as the profile gives them.</summary>
        static readonly string[] RecordPeriods = { "total", "monthly", "weekly", "today" };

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
                    // The ride adds to the rider's totals that the profile gives home: metres, milliseconds, and the
                    // result's kcal as home reads calories (kcal * 1000).
                    var rider = store.Rider((int)result["userId"]);
                    if (rider != null)
                    {
                        rider["totalDistance"] = NumberOf(rider["totalDistance"]) + NumberOf(result["mileages"]);
                        rider["totalTime"] = NumberOf(rider["totalTime"]) + NumberOf(result["time"]);
                        rider["totalCalories"] = NumberOf(rider["totalCalories"]) + NumberOf(result["calories"]) * 1000;
                        foreach (var sums in RecordPeriods.Select(p => rider["total"]?[p]).OfType<JsonObject>())
                            foreach (var (name, scale) in new[] { ("mileages", 1), ("time", 1), ("calories", 1000) })
                                sums[name] = NumberOf(sums[name]) + NumberOf(result[name]) * scale;
                    }
                    return Json(result.DeepClone());
                }
            });
        }
    }
}
