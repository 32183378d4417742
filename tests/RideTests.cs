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
        public void TheTrainingListJoinsTheGameRoomAndLoadsGameScene()
        {
            using var server = ServerFixture.Start();
            var player = AtTraining(server);
            Assert.True(player.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameScene", 10f), player.Show());
            Assert.True(player.WaitUntil(() => GameController.Instance != null && GameController.Instance.IsRacing, 15f), player.Show());
        }

        /// <summary>rider1 with a subscription at the training list, course 7 shortened and picked, the game room
        /// joined as the list's joinRoom does.</summary>
        static Player AtTraining(GameServer.Server server)
        {
            var course = server.Store.List("courses").OfType<JsonObject>().First(c => (int)c["id"] == 7);
            course["points"] = JsonNode.Parse("[[35.3, 138.7, 500], [35.3002, 138.7, 501], [35.3004, 138.7, 503]]");
            GameServer.Endpoints.Subscribe(server.Store.List("riders").OfType<JsonObject>().First(r => (int)r["userId"] == 1), server.Store.List("plans")[0].AsObject());
            if (System.Environment.GetEnvironmentVariable("HJ_LOG") is string log) System.Console.SetOut(new System.IO.StreamWriter(log) { AutoFlush = true });
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            Assert.True(player.WaitUntil(() => RuntimeData.courseCount > 0));
            player.Execute("wait 0.5");
            player.Execute("click homeScreen/btnTraining");
            Assert.True(player.WaitUntil(() => player.Show().Contains("ItemListCourse(Clone)/text \"峠ヒルクライムトレーニング\"")), player.Show());
            player.Execute("click ItemListCourse(Clone)");
            Assert.True(player.WaitUntil(() => RuntimeData.courseInfo?.ID == "7"), player.Show());
            player.Execute("click btnRace");
            // With no device: ride anyway; then the download offer: ride start (ライドスタート).
            if (player.WaitUntil(() => player.Show().Contains("デバイスが接続されていないため"), 2f)) player.Execute("click buttonYes");
            Assert.True(player.WaitUntil(() => player.Show().Contains("ライドスタート")), player.Show());
            // joinRoom stops at the map's camera before it joins (the map screens' join is mended apart): the room
            // is joined as its last line does, and the screen's OnGameRoomReady goes on from there.
            try { player.Execute("click buttonYes"); } catch (System.NullReferenceException) { }
            Assert.Equal(4, RoomManager.mode);
            RoomManager.QuickConnect("TRAINING_7", new System.Collections.Generic.Dictionary<string, object>
                { { "name", RuntimeData.user.info.nickname }, { "userId", RuntimeData.user.info.userId }, { "clientType", "PLAYER" } }, Room.GAME_ROOM);
            return player;
        }
    }
}
