// Stands in for the game's REST server: the rank thresholds (api/ranking-point: each rank's symbol and the
// points it starts at) and their count; the ranking by rank points (api/ranking-point/ranking) and a rider's
// place in it (api/ranking-point/rank-level/{userId}).
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapRank(IEndpointRouteBuilder app, Store store)
        {
            // The bare number.
            app.MapGet("/api/ranking-point/count", (HttpRequest request) =>
                store.RiderOf(request) == null ? Unauthorized() : Json(JsonValue.Create(store.List("rankingPoints").Count)));

            app.MapGet("/api/ranking-point", (HttpRequest request, int? take) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var ranks = new JsonArray();
                foreach (var rank in store.List("rankingPoints").OfType<JsonObject>().Take(take ?? int.MaxValue))
                {
                    var answer = rank.DeepClone().AsObject();
                    answer["urlIcon"] = Absolute(request, (string)rank["urlIcon"]);
                    ranks.Add(answer);
                }
                return Json(ranks);
            });

            // A bare array of {playerId, position, score, RankId, player}, ordered by position (most rank points first).
            app.MapGet("/api/ranking-point/ranking", (HttpRequest request) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var rows = new JsonArray();
                var position = 0;
                foreach (var rider in Ranked(store))
                {
                    var row = RankLevelOf(store, rider, ++position);
                    rows.Add(new JsonObject
                    {
                        ["playerId"] = rider["userId"]?.DeepClone(),
                        ["position"] = position,
                        ["score"] = row["score"]?.DeepClone(),
                        ["RankId"] = row["RankId"]?.DeepClone(),
                        ["player"] = PublicPlayer(store, rider, row),
                    });
                }
                return Json(rows);
            });

            // {RankId, Position, score} of the rider with that user id; 404 for an unknown id.
            app.MapGet("/api/ranking-point/rank-level/{userId:int}", (HttpRequest request, int userId) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var ranked = Ranked(store);
                var index = ranked.FindIndex(r => (int)r["userId"] == userId);
                return index < 0 ? Error(404, "Not Found") : Json(RankLevelOf(store, ranked[index], index + 1));
            });
        }

        /// <summary>The riders by rank points, most first (ties by user id).</summary>
        static System.Collections.Generic.List<JsonObject> Ranked(Store store) =>
            store.List("riders").OfType<JsonObject>()
                .OrderByDescending(r => NumberOf(r["pointRank"])).ThenBy(r => (int)r["userId"]).ToList();

        /// <summary>A rider's {RankId, Position, score}: the rank whose threshold is the highest one the points reach.</summary>
        static JsonObject RankLevelOf(Store store, JsonObject rider, int position)
        {
            var points = NumberOf(rider["pointRank"]);
            var rank = store.List("rankingPoints").OfType<JsonObject>()
                .Where(r => NumberOf(r["point"]) <= points).OrderBy(r => NumberOf(r["point"])).LastOrDefault();
            return new JsonObject { ["RankId"] = rank == null ? 0 : (int)rank["id"], ["Position"] = position, ["score"] = (int)points };
        }

        /// <summary>The public profile of a ranking row (RecordPlayerInfo).</summary>
        static JsonObject PublicPlayer(Store store, JsonObject rider, JsonObject rankLevel) => new JsonObject
        {
            ["userId"] = rider["userId"]?.DeepClone(),
            ["nickname"] = rider["nickname"]?.DeepClone(),
            ["iconId"] = rider["iconId"]?.DeepClone(),
            ["iconUrl"] = rider["iconUrl"]?.DeepClone(),
            ["introduction"] = rider["introduction"]?.DeepClone(),
            ["rankPlayer"] = rankLevel.DeepClone(),
        };
    }
}
