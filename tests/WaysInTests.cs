using System.Linq;
using System.Text.Json.Nodes;
using Colyseus.Server;
using Host;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine.SceneManagement;
using Player = Host.Player;
using Xunit;

namespace Tests
{
    /// <summary>The other ways into the ride (issue 15, job 8): the free ride and the share ride from the share-ride
    /// screen, the event and the race from home's join buttons, their spectators, the VR spectator from the live screen.
    /// Each reaches GameScene and the ride's start on a course shortened to a few dozen metres.</summary>
    [Collection("player")]
    public class WaysInTests
    {
        [Fact]
        public void TheShareRideScreensRaceButtonRidesTheFocusedRidesCourseFree()
        {
            using var server = ServerFixture.Start();
            Shorten(server, 1);
            var player = HomeTests.AtHome("rider2@example.com", "password2");
            player.Execute("click btnFreeRideMode");
            Assert.True(player.WaitUntil(() => player.Show().Contains("ItemListCourse(Clone)/text \"湖畔シェアライド\"")), player.Show());
            player.Execute($"click ItemListCourse(Clone)#{Row(player, "湖畔シェアライド")}");
            Assert.True(player.WaitUntil(() => RuntimeData.courseInfo?.ID == "1"), player.Show());
            player.Execute("click freerideScreen/btnRace");
            Assert.True(player.WaitUntil(() => SceneManager.GetActiveScene().name == "GameScene"), player.Show());
            Assert.Equal("FREERIDE_1", RoomManager.Instance.GameRoom.RoomName);
            Assert.Equal(1, RoomManager.mode);
            Rides(player);
        }

        /// <summary>The ride starts; a test rider's demo button moves it on.</summary>
        static void Rides(Player player)
        {
            Assert.True(player.WaitUntil(() => GameController.Instance != null && GameController.Instance.IsRacing && Local() != null, 20f), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("groupControllerDemo/btnSpeedUp [button]")), player.Show());
            for (var i = 0; i < 20; i++) player.Execute("click btnSpeedUp");
            Assert.True(player.WaitUntil(() => Local().distance > 0), player.Show());
        }

        static jp.co.galvivio.Application.RoomManagement.Player Local() =>
            PlayerManager.Instance.GetPlayerController(RoomManager.Instance.GameRoom.GetSessionId())?.Player;

        static int Row(Player player, string name) =>
            player.Show().Split('\n').Where(l => l.Contains("ItemListCourse(Clone)/text")).ToList().FindIndex(l => l.Contains(name)) + 1;

        static void Shorten(GameServer.Server server, int courseId) =>
            server.Store.List("courses").OfType<JsonObject>().First(c => (int)c["id"] == courseId)["points"] =
                JsonNode.Parse("[[35.3, 138.7, 500], [35.3002, 138.7, 501], [35.3004, 138.7, 503]]");
    }
}
