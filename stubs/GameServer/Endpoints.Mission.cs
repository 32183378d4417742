// Stands in for the game's REST server: the rider's missions (data "missionPlayers": {userId, missionId, type, scope,
// content, completeCondition, reward, progress, status, priority}, the client's MissionPlayer). api/mission-player/self
// lists the signed-in rider's missions of one status (UNCOMPLETED, COMPLETED or FINISHED); api/mission-player/get-reward
// claims a COMPLETED one: it becomes FINISHED and its reward is added to the rider's point. Any other claim is refused
// (403), as the client only offers the claim of a completed mission.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        // The texts of a refused claim (403).
        const string MissionNotCompleted = "このミッションはまだ達成されていません。";
        const string MissionAlreadyClaimed = "このミッションの報酬は受け取り済みです。";

        static void MapMission(IEndpointRouteBuilder app, Store store)
        {
            // A bare array of the rider's missions; with no status, all of them.
            app.MapGet("/api/mission-player/self", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var status = (string)request.Query["status"];
                var missions = new JsonArray();
                foreach (var mission in MissionsOf(store, rider).Where(m => status == null || (string)m["status"] == status))
                    missions.Add(mission.DeepClone());
                return Json(missions);
            });

            app.MapPut("/api/mission-player/get-reward", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var body = await Body(request);
                if (body?["missionId"] is not JsonValue id) return Error(400, "Bad Request");
                var mission = MissionsOf(store, rider).FirstOrDefault(m => (int)m["missionId"] == (int)NumberOf(id));
                if (mission == null) return Error(404, "Not Found");
                if ((string)mission["status"] == "FINISHED") return Error(403, MissionAlreadyClaimed);
                if ((string)mission["status"] != "COMPLETED") return Error(403, MissionNotCompleted);
                mission["status"] = "FINISHED";
                rider["point"] = (int)NumberOf(rider["point"]) + (int)NumberOf(mission["reward"]);
                return Json(new JsonObject());
            });
        }

        static System.Collections.Generic.IEnumerable<JsonObject> MissionsOf(Store store, JsonObject rider) =>
            store.List("missionPlayers").OfType<JsonObject>().Where(m => (int)m["userId"] == (int)rider["userId"]);
    }
}
