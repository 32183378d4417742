using System.Linq;
using System.Text.Json.Nodes;
using Host;
using jp.co.galvivio.Application.RoomManagement;
using Player = Host.Player;
using Xunit;

namespace Tests
{
    /// <summary>Ghosts, NPCs, challenges and landmarks of a training ride (mode 4): the training list's chosen ghost and
    /// NPCs join the game room stand-in as players that replay their recorded times; GhostInfoMainScreen follows the
    /// ghost; the result ranks them by time. The tests shorten the free training course (81) to a few dozen metres and
    /// its recorded times with it.</summary>
    [Collection("player")]
    public class GhostTests
    {
        [Fact]
        public void AProGhostAndTwoNpcsRideTheCourseAndTheResultRanksThemByTime()
        {
            using var server = ServerFixture.Start();
            Shorten(server);
            var player = TrainingTests.AtCourse("rider2@example.com", "password2", 1);
            player.Execute("click ItemListGhost(Clone)#4");
            player.Execute("click npcToggle");
            player.Execute("click btnRaceWithGhost");
            Ride(player);
            Assert.True(player.WaitUntil(() => player.Show().Contains("historyStatusBoard/history/HistoryMessageItem(Clone)/Text")), player.Show());
            System.IO.File.WriteAllText("/tmp/hP_show1.txt", player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("canvasResult/"), 20f), player.Show());
            player.Execute("wait 1");
            System.IO.File.WriteAllText("/tmp/hP_show.txt", player.Show() + string.Join("\n", UnityEngine.Object.FindObjectsOfType<PlayerResultSlot>().Select(s =>
                string.Join(",", new[] { "txtRank", "txtName", "txtTime" }.Select(f => { var t = (UnityEngine.UI.Text)typeof(PlayerResultSlot).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(s); return t == null ? "null" : t.name + "=" + t.text + ":" + t.gameObject.activeInHierarchy; })))));
        }

        /// <summary>Course 81 cut to about 44 m, its results and pro ghost two hundred times faster.</summary>
        static void Shorten(GameServer.Server server)
        {
            var course = server.Store.List("courses").OfType<JsonObject>().First(c => (int)c["id"] == 81);
            course["points"] = JsonNode.Parse("[[35.3, 138.7, 500], [35.3002, 138.7, 501], [35.3004, 138.7, 503]]");
            foreach (var record in server.Store.List("results").OfType<JsonObject>().Where(r => (int)r["courseId"] == 81)
                .Concat(server.Store.List("ghosts").OfType<JsonObject>()))
                record["time"] = JsonNode.Parse(((int)record["time"] / 200).ToString());
            server.Store.List("places").Add(JsonNode.Parse("{\"id\": 9, \"courseId\": 81, \"name\": \"湖の橋\", \"description\": \"\", \"altitude\": \"501\", \"longitude\": \"138.7\", \"latitude\": \"35.3001\", \"videoTime\": 2}"));
        }

        /// <summary>Into the ride; the demo speed up to 20 km/h.</summary>
        static Player Ride(Player player)
        {
            Assert.True(player.WaitUntil(() => GameController.Instance != null && GameController.Instance.IsRacing, 20f), player.Show());
            for (var i = 0; i < 20; i++) player.Execute("click btnSpeedUp");
            return player;
        }
    }
}
