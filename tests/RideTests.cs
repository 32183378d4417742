using System.Linq;
using System.Text.Json.Nodes;
using Host;
using jp.co.galvivio.Application.RoomManagement;
using Player = Host.Player;
using Xunit;

namespace Tests
{
    /// <summary>The ride in GameScene from the training list: the game room stand-in (GameRoomHandler) lays out the
    /// course from its map file, moves the rider by the speed it sends and records the result at the finish. The tests
    /// shorten the training course (course 7) to a few dozen metres.</summary>
    [Collection("player")]
    public class RideTests
    {
        [Fact]
        public void WithNoDeviceTheRiderStaysUntilTheDemoButtonsAndTheMenuLeavesThroughTheResult()
        {
            using var server = ServerFixture.Start();
            var player = AtTraining(server, "rider2@example.com", "password2");
            Assert.True(player.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameScene"), player.Show());
            // The count-down, then the ride: the clock runs and the rider (a test rider) has the demo buttons.
            Assert.True(player.WaitUntil(() => GameController.Instance.IsRacing, 15f), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("textCountTime \"2s\"")), player.Show());
            Assert.Equal(0f, Local().distance);
            Assert.Contains("groupControllerDemo/btnSpeedUp [button]", player.Show());
            for (var i = 0; i < 20; i++) player.Execute("click btnSpeedUp");
            Assert.True(player.WaitUntil(() => Local().speed == 20f && Local().distance > 0), player.Show());
            Assert.InRange(Local().indexRoad, 0, 1);

            // Mode 4's quick leave: the room is left and the result shows the ride so far; back goes home.
            player.Execute("click btnMenu");
            player.Execute("click btnEnd");
            player.Execute("click btnYes");
            Assert.True(player.WaitUntil(() => player.Show().Contains("canvasResult/btnBack [button]")), player.Show());
            Assert.False(RoomManager.Instance.GameRoom.IsJoined);
            player.Execute("click canvasResult/btnBack");
            Assert.True(player.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HomeScene"), player.Show());
            Assert.Empty(server.Store.List("results").OfType<JsonObject>().Where(r => (int)r["userId"] == 2 && (int)r["courseId"] == 7));
        }

        static jp.co.galvivio.Application.RoomManagement.Player Local() =>
            PlayerManager.Instance.GetPlayerController(RoomManager.Instance.GameRoom.GetSessionId()).Player;

        [Fact]
        public void TheBikesSpeedRidesToTheFinishWhoseResultIsRecordedAndBackHome()
        {
            using var server = ServerFixture.Start();
            // An earlier, faster ride of the course: the result screen's best record is that one.
            server.Store.List("results").Add(JsonNode.Parse("{\"id\": 90, \"userId\": 1, \"courseId\": 7, \"time\": 3000, \"mileages\": 44.5, \"createdAt\": \"2024-04-03T09:00:00.000Z\"}"));
            var player = AtTraining(server, "rider1@example.com", "password1", bike: true);
            Assert.True(player.WaitUntil(() => GameController.Instance != null && GameController.Instance.IsRacing, 20f), player.Show());
            // The stats panel follows the local rider's echoed speed.
            Assert.True(player.WaitUntil(() => player.Show().Contains("newStatsComponent/SpeedValue \"26\""), 15f), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("canvasResult/"), 30f), player.Show());
            var results = server.Store.List("results").OfType<JsonObject>().Where(r => (int)r["userId"] == 1 && (int)r["courseId"] == 7).ToList();
            Assert.Equal(2, results.Count);
            var ride = results.Last();
            Assert.Equal(44.5, (double)ride["mileages"], 1);
            Assert.InRange((double)ride["time"], 5000, 8000);
            // The bike's 25.5 km/h, sent rounded.
            Assert.Contains(26.0, ride["speed"].AsArray().Select(v => (double)v));
            // The bike's cadence (90) is sent as cadence only; no device reads lactic acid.
            Assert.Contains(90.0, ride["cadence"].AsArray().Select(v => (double)v));
            Assert.All(ride["lacticAcid"].AsArray(), v => Assert.Equal(0.0, (double)v));
            Assert.Contains("canvasResult/Bestrecord \"ベストレコード： 00:00:03\"", player.Show());
            player.Execute("click canvasResult/btnBack");
            Assert.True(player.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HomeScene", 10f), player.Show());
            // Home's today and total distances count the ride (rider 1 had none).
            Assert.True(player.WaitUntil(() => player.Show().Contains("homeScreen/RaceCount \"0.04 Km\"") && player.Show().Contains("homeScreen/TotalRaceCount \"0.04 Km\"")), player.Show());
        }

        /// <summary>A rider with a subscription at the training list, course 7 shortened and picked, the ride started.</summary>
        internal static Player AtTraining(GameServer.Server server, string email, string password, bool bike = false)
        {
            var course = server.Store.List("courses").OfType<JsonObject>().First(c => (int)c["id"] == 7);
            course["points"] = JsonNode.Parse("[[35.3, 138.7, 500], [35.3002, 138.7, 501], [35.3004, 138.7, 503]]");
            GameServer.Endpoints.Subscribe(server.Store.List("riders").OfType<JsonObject>().First(r => (string)r["email"] == email), server.Store.List("plans")[0].AsObject());
            var player = HomeTests.AtHome(email, password);
            Assert.True(player.WaitUntil(() => RuntimeData.courseCount > 0));
            if (bike) ConnectBike(player);
            player.Execute("wait 0.5");
            player.Execute("click homeScreen/btnTraining");
            Assert.True(player.WaitUntil(() => player.Show().Contains("ItemListCourse(Clone)/text \"峠ヒルクライムトレーニング\"")), player.Show());
            player.Execute($"click ItemListCourse(Clone)#{Row(player, "峠ヒルクライムトレーニング")}");
            Assert.True(player.WaitUntil(() => RuntimeData.courseInfo?.ID == "7"), player.Show());
            player.Execute("click btnRace");
            // With no device: ride anyway; then the download offer: ride start (ライドスタート).
            if (player.WaitUntil(() => player.Show().Contains("デバイスが接続されていないため"), 2f)) player.Execute("click buttonYes");
            Assert.True(player.WaitUntil(() => player.Show().Contains("ライドスタート")), player.Show());
            player.Execute("click buttonYes");
            Assert.Equal(4, RoomManager.mode);
            return player;
        }

        /// <summary>At home, the simulated FTMS bike connected through Menu → device settings, its speed read.</summary>
        internal static void ConnectBike(Player player)
        {
            BleAdapter.Adapter.Load(System.IO.Path.Combine(System.AppContext.BaseDirectory, "devices.json"));
            player.Execute("click btnMenu");
            player.Execute("click btnSettingDevice");
            Assert.True(player.WaitUntil(() => player.Show().Contains("FTMS Indoor Bike/btnClick/Text \"接続\"")), player.Show());
            player.Execute("click FTMS Indoor Bike/btnClick");
            Assert.True(player.WaitUntil(() => player.Show().Contains("FTMS Indoor Bike/btnClick/Text \"接続済\"")), player.Show());
            Assert.True(player.WaitUntil(() => BLEManager.Instance.GetCycleSpeed() > 0, 15f));
        }

        /// <summary>The number (as `PATH#N` counts) of the course row named so.</summary>
        internal static int Row(Player player, string name) =>
            player.Show().Split('\n').Where(l => l.Contains("ItemListCourse(Clone)/text")).ToList().FindIndex(l => l.Contains(name)) + 1;
    }
}
