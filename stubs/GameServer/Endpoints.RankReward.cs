// Stands in for the game's REST server: the rank-reward conditions (api/ranking-point/condition: what a rider
// must reach and the points it gives) with their count, the signed-in rider's record of each condition
// (api/ranking-point/condition-by-player) and claiming a condition's reward (PUT .../condition/{id}/earn-reward).
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        // A rider's record of a condition: status 0 while its reward is unclaimed, 1 once claimed.
        const int RewardUnclaimed = 0, RewardClaimed = 1;

        static void MapRankReward(IEndpointRouteBuilder app, Store store)
        {
            // The bare number.
            app.MapGet("/api/ranking-point/condition/count", (HttpRequest request) =>
                store.RiderOf(request) == null ? Unauthorized() : Json(JsonValue.Create(store.List("rankConditions").Count)));

            // The first `take` conditions (all without it), a bare array of {id, type, description, completeCondition, reward}.
            app.MapGet("/api/ranking-point/condition", (HttpRequest request, int? take) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                return Json(new JsonArray(store.List("rankConditions").OfType<JsonObject>()
                    .Take(take ?? int.MaxValue).Select(c => c.DeepClone()).ToArray()));
            });

            // One record per condition for the rider, a bare array of {id, rankingPointConditionId, userId, status}.
            app.MapGet("/api/ranking-point/condition-by-player", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                return Json(new JsonArray(store.List("rankConditions").OfType<JsonObject>()
                    .Select(c => RankRecord(store, rider, (int)c["id"]).DeepClone()).ToArray()));
            });

            // Claims the reward once, when the rider meets the condition: the reward goes to the rider's point and pointRank.
            app.MapPut("/api/ranking-point/condition/{id:int}/earn-reward", (HttpRequest request, int id) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var condition = store.List("rankConditions").OfType<JsonObject>().FirstOrDefault(c => (int)c["id"] == id);
                if (condition == null) return Error(404, "Not Found");
                var record = RankRecord(store, rider, id);
                if ((int?)record["status"] != RewardUnclaimed) return Error(403, "This reward has already been earned");
                if (!MeetsRankCondition(rider, condition)) return Error(403, "The condition is not met");
                var reward = NumberOf(condition["reward"]);
                rider["point"] = (int)NumberOf(rider["point"]) + (int)reward;
                rider["pointRank"] = (int)NumberOf(rider["pointRank"]) + (int)reward;
                record["status"] = RewardClaimed;
                return Json(record.DeepClone());
            });
        }

        /// <summary>The rider's record of the condition, made (unclaimed, with the next id) the first time it is asked for.</summary>
        static JsonObject RankRecord(Store store, JsonObject rider, int conditionId)
        {
            var records = store.List("rankConditionRecords");
            var userId = (int)rider["userId"];
            var record = records.OfType<JsonObject>()
                .FirstOrDefault(r => (int)r["userId"] == userId && (int)r["rankingPointConditionId"] == conditionId);
            if (record != null) return record;
            record = new JsonObject
            {
                ["id"] = records.OfType<JsonObject>().Select(r => (int)r["id"]).DefaultIfEmpty(0).Max() + 1,
                ["rankingPointConditionId"] = conditionId,
                ["userId"] = userId,
                ["status"] = RewardUnclaimed,
            };
            records.Add(record);
            return record;
        }

        /// <summary>
        /// The game's own test (UserRankResolver.IsCollectRankPoint) on the profile's fields: type 1 best.powerMax,
        /// type 2 best.speedMax, type 3 totalDistance (metres) / 1000, each at least completeCondition.
        /// </summary>
        static bool MeetsRankCondition(JsonObject rider, JsonObject condition)
        {
            var goal = NumberOf(condition["completeCondition"]);
            switch ((int?)condition["type"])
            {
                case 1: return NumberOf((rider["best"] as JsonObject)?["powerMax"]) >= goal;
                case 2: return NumberOf((rider["best"] as JsonObject)?["speedMax"]) >= goal;
                case 3: return (float)NumberOf(rider["totalDistance"]) / 1000f >= goal;
                default: return false;
            }
        }

        /// <summary>A number of the data; 0 when the field is missing or not a number.</summary>
        static double NumberOf(JsonNode node) =>
            node is JsonValue value && value.GetValueKind() == JsonValueKind.Number
                ? double.Parse(value.ToJsonString(), CultureInfo.InvariantCulture) : 0;
    }
}
