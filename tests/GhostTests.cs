using System.Linq;
using System.Text.Json.Nodes;
using Host;
using jp.co.galvivio.Application.RoomManagement;
using Player = Host.Player;
using Xunit;

namespace Tests
{
    /// <summary>Ghosts, NPCs and landmarks of a training ride (mode 4): the training list's chosen ghost and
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
            var player = AtCourse();
            player.Execute("click ItemListGhost(Clone)#4");
            player.Execute("click npcToggle");
            player.Execute("click btnRaceWithGhost");
            Ride(player);
            // The pro ghost's panel: its name, its ridden distance and the gap to it.
            Assert.True(player.WaitUntil(() => player.Show().Contains("ghostInfoMainScreen/distance \"ゴーストまでの距離 ")), player.Show());
            Assert.Contains("ghostInfoMainScreen/Name \"プロライダー\"", player.Show());
            // Each passes the course's place, which the status board tells (the rider's own passing is not told).
            Assert.True(player.WaitUntil(() => TrainingTests.Lines(player.Show(), "HistoryMessageItem(Clone)/text").Length == 3), player.Show());
            Assert.Equal(new[] { "\"ライダー1さんが湖の橋を通過しました。\"", "\"ライダー1さんが湖の橋を通過しました。\"", "\"プロライダーさんが湖の橋を通過しました。\"" },
                TrainingTests.Lines(player.Show(), "HistoryMessageItem(Clone)/text").OrderBy(l => l.Length));
            Assert.True(player.WaitUntil(() => player.Show().Contains("ghostInfoMainScreen/roadPass \"44.50m\"")), player.Show());

            // The result ranks the ghost, the NPCs (results 9 and 10) and the rider by time; only the rider's ride is recorded.
            Assert.True(player.WaitUntil(() => player.Show().Contains("canvasResult/txtEventRank \"4\""), 20f), player.Show());
            Assert.True(player.WaitUntil(() => TrainingTests.Lines(player.Show(), "PlayerResultSlot(Clone)/txtRank").SequenceEqual(new[] { "\"1st\"", "\"2nd\"", "\"3rd\"", "\"4th\"" })), player.Show());
            Assert.Equal(new[] { "\"プロライダー\"", "\"ライダー1\"", "\"ライダー1\"", "\"ライダー2\"" }, TrainingTests.Lines(player.Show(), "PlayerResultSlot(Clone)/txtName"));
            Assert.Equal(new[] { "\"00:00:04\"", "\"00:00:04\"", "\"00:00:05\"" }, TrainingTests.Lines(player.Show(), "PlayerResultSlot(Clone)/txtTime").Take(3));
            Assert.Single(server.Store.List("results").OfType<JsonObject>().Where(r => (int)r["courseId"] == 81 && (int)r["id"] > 10));
            Assert.Equal(2, (int)server.Store.List("results").Last()["userId"]);
            player.Execute("click canvasResult/btnBack");
            Assert.True(player.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HomeScene", 10f), player.Show());
        }

        [Fact]
        public void AChallengeInItsWindowIsJudgedByTheRidersSpeedAndShowsItsSuccess()
        {
            using var server = ServerFixture.Start();
            // Course 7's challenge: 20 km/h once between the video's seconds 1 and 5.
            var challenge = server.Store.List("challenges").OfType<JsonObject>().First(c => (int)c["courseId"] == 7);
            foreach (var (key, value) in new[] { ("target", 20), ("startTime", 1), ("endTime", 5) }) challenge[key] = value;
            challenge["calculatorMethod"] = "ONE_TIME";
            var player = Ride(RideTests.AtTraining(server, "rider2@example.com", "password2"));
            Assert.True(player.WaitUntil(() => UnityEngine.GameObject.Find("ChallengeOnce20(Clone)") != null), player.Show());
            Assert.True(player.WaitUntil(() => UnityEngine.GameObject.Find("ChallengeSuccess(Clone)") != null, 10f), player.Show());
            Assert.Null(UnityEngine.GameObject.Find("ChallengeFail(Clone)"));
        }

        [Fact]
        public void AChallengeAfterOneOnAnotherFieldStillShowsItsStart()
        {
            using var server = ServerFixture.Start();
            // Course 7's challenge on a time field (seconds 1 to 2), then a 20 km/h one (seconds 3 to 6).
            var challenge = server.Store.List("challenges").OfType<JsonObject>().First(c => (int)c["courseId"] == 7);
            foreach (var (key, value) in new[] { ("target", 30), ("startTime", 1), ("endTime", 2) }) challenge[key] = value;
            challenge["field"] = "time";
            server.Store.List("challenges").Add(JsonNode.Parse("{\"id\": 4, \"courseId\": 7, \"name\": \"20km/hチャレンジ\", \"field\": \"speed\", \"target\": 20, \"startTime\": 3, \"endTime\": 6, \"calculatorMethod\": \"ONE_TIME\"}"));
            var player = Ride(RideTests.AtTraining(server, "rider2@example.com", "password2"));
            Assert.True(player.WaitUntil(() => UnityEngine.GameObject.Find("ChallengeAverage30(Clone)") != null), player.Show());
            Assert.True(player.WaitUntil(() => UnityEngine.GameObject.Find("ChallengeOnce20(Clone)") != null, 10f), player.Show());
        }

        /// <summary>No training room of course 81 left; course 81 cut to about 44 m, its results and pro ghost two hundred times faster.</summary>
        static void Shorten(GameServer.Server server)
        {
            var course = server.Store.List("courses").OfType<JsonObject>().First(c => (int)c["id"] == 81);
            course["points"] = JsonNode.Parse("[[35.3, 138.7, 500], [35.3002, 138.7, 501], [35.3004, 138.7, 503]]");
            foreach (var record in server.Store.List("results").OfType<JsonObject>().Where(r => (int)r["courseId"] == 81)
                .Concat(server.Store.List("ghosts").OfType<JsonObject>()))
                record["time"] = JsonNode.Parse(((int)record["time"] / 200).ToString());
            server.Store.List("places").Add(JsonNode.Parse("{\"id\": 9, \"courseId\": 81, \"name\": \"湖の橋\", \"description\": \"\", \"altitude\": \"501\", \"longitude\": \"138.7\", \"latitude\": \"35.3001\", \"videoTime\": 2}"));
        }

        /// <summary>rider2 (a test rider) at the training list with course 81 picked.</summary>
        static Player AtCourse()
        {
            RuntimeData.currentFocusShareRide = null;
            var player = HomeTests.AtHome("rider2@example.com", "password2");
            player.Execute("click homeScreen/btnTraining");
            Assert.True(player.WaitUntil(() => TrainingTests.Lines(player.Show(), "ItemListCourse(Clone)/text").Length == 2), player.Show());
            // A test rider's share-ride map loads its first course into the ride's course info in the background: the
            // training course is picked after that.
            player.WaitUntil(() => RuntimeData.currentFocusShareRide != null, 3f);
            player.Execute("wait 1");
            player.Execute("click ItemListCourse(Clone)#1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("ItemListGhost(Clone)/txtName \"プロライダー\"") && RuntimeData.courseInfo?.ID == "81"), player.Show());
            return player;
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
