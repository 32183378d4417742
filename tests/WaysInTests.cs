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
    /// <summary>The other ways into the ride: the free ride and the share ride from the share-ride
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
            player.Execute($"click ItemListCourse(Clone)#{RideTests.Row(player, "湖畔シェアライド")}");
            Assert.True(player.WaitUntil(() => RuntimeData.courseInfo?.ID == "1"), player.Show());
            player.Execute("click freerideScreen/btnRace");
            Assert.True(player.WaitUntil(() => SceneManager.GetActiveScene().name == "GameScene"), player.Show());
            Assert.Equal("FREERIDE_1", RoomManager.Instance.GameRoom.RoomName);
            Assert.Equal(1, RoomManager.mode);
            Rides(player);
            // The share-ride list that reloads as HomeScene closes leaves the ride's course as it was.
            Assert.Equal("湖畔コース", RuntimeData.courseInfo.Name);
        }

        [Fact]
        public void AtTheLobbysCountdownTheReadyHostRidesTheShareRidesCourse()
        {
            using var server = ServerFixture.Start();
            // Ride 1 on course 2: the room's course is the ride's, not the one its id names.
            server.Store.List("shareRides").OfType<JsonObject>().First(r => (int)r["id"] == 1)["courseId"] = 2;
            Shorten(server, 2);
            var player = ShareLobbyTests.ReadyAtTheStart();
            Assert.True(player.WaitUntil(() => SceneManager.GetActiveScene().name == "GameScene", 15f), player.Show());
            Assert.Equal("SHARE_RIDE_1", RoomManager.Instance.GameRoom.RoomName);
            Assert.Equal(6, RoomManager.mode);
            Rides(player);
            Assert.Equal(3, RoomManager.Instance.GameRoom.GetMapPoints().Length);
        }

        [Fact]
        public void HomesDemoButtonJoinsTheRegisteredEventWhichWaitsForItsStart()
        {
            using var server = ServerFixture.Start();
            Shorten(server, 3);
            server.Store.List("courses").OfType<JsonObject>().First(c => (int)c["id"] == 3)["startInSeconds"] = 12.0;
            server.Store.List("reservations").Add(new JsonObject { ["courseId"] = 3, ["userId"] = 2 });
            var player = HomeTests.AtHome("rider2@example.com", "password2");
            // The event list reads the registered events; back home, the join buttons offer the one about to start.
            player.Execute("click btnEvent");
            Assert.True(player.WaitUntil(() => RuntimeData.registeredEvents?.Length == 1), player.Show());
            player.Execute("click templateScreen/btnBackToHome");
            Assert.True(player.WaitUntil(() => player.Show().Contains("joinButtons/btnDemo [button]")), player.Show());
            player.Execute("wait 1");
            player.Execute("click joinButtons/btnDemo");
            Assert.True(player.WaitUntil(() => SceneManager.GetActiveScene().name == "GameScene"), player.Show());
            Assert.Equal("EVENT_3", RoomManager.Instance.GameRoom.RoomName);
            Assert.Equal(2, RoomManager.mode);
            Assert.True(player.WaitUntil(() => player.Show().Contains("イベント開始まで　あと 00:00:0")), player.Show());
            Rides(player);
        }

        [Theory]
        [InlineData(3, "btnEvent", "EVENT_3")]
        [InlineData(6, "btnRace", "RACE_6")]
        public void HomesJoinButtonWithTheBikeConnectedRidesTheEventOrRaceAtTheBikesSpeed(int courseId, string open, string roomName)
        {
            using var server = ServerFixture.Start();
            Shorten(server, courseId);
            server.Store.List("courses").OfType<JsonObject>().First(c => (int)c["id"] == courseId)["startInSeconds"] = 12.0;
            server.Store.List("reservations").Clear();
            server.Store.List("reservations").Add(new JsonObject { ["courseId"] = courseId, ["userId"] = 1 });
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            RideTests.ConnectBike(player);
            player.Execute("click btnFinishScreen");
            player.Execute("click " + open);
            Assert.True(player.WaitUntil(() => player.Show().Contains("joinButtons/btnJoinEvent [button]")), player.Show());
            player.Execute("click templateScreen/btnBackToHome");
            player.Execute("wait 1");
            player.Execute("click joinButtons/btnJoinEvent");
            Assert.True(player.WaitUntil(() => SceneManager.GetActiveScene().name == "GameScene"), player.Show());
            Assert.Equal(roomName, RoomManager.Instance.GameRoom.RoomName);
            Assert.True(player.WaitUntil(() => GameController.Instance.IsRacing && Local()?.speed > 0 && Local().distance > 0, 30f), player.Show());
        }

        [Fact]
        public void AStartedRacesSpectatorRidesNothingAndStartsWithTheRoom()
        {
            using var server = ServerFixture.Start();
            var player = SpectatingTheStarted(server, 6, "raceScreen", "btnRace", "RACE_6", 3);
            // The race began a minute ago: no time is left to wait, the count-down runs and the room starts the spectator.
            Assert.True(player.WaitUntil(() => player.Show().Contains("イベント開始まで　あと 00:00:00")), player.Show());
            Assert.True(player.WaitUntil(() => GameController.Instance.TimeCount > 0, 15f), player.Show());
            Spectates("RACE_6");
        }

        [Fact]
        public void AStartedEventsSpectateButtonSpectatesWithNoCountDown()
        {
            using var server = ServerFixture.Start();
            var player = SpectatingTheStarted(server, 3, "eventScreen", "btnEvent", "EVENT_3", 5);
            Assert.True(player.WaitUntil(() => GameController.Instance.IsRacing && GameController.Instance.TimeCount > 0, 15f), player.Show());
            Spectates("EVENT_3");
        }

        [Fact]
        public void AnEventsSpectatorWhoseMapIsStillLoadingWhenGameSceneStartsWaitsForIt()
        {
            using var server = ServerFixture.Start();
            Shorten(server, 3);
            server.Store.List("courses").OfType<JsonObject>().First(c => (int)c["id"] == 3)["startInSeconds"] = -60.0;
            // A viewpoint with a 360 image on the shortened course: the spectator's minimap pins it.
            server.Store.List("places").Add(JsonNode.Parse("{\"id\": 5, \"courseId\": 3, \"name\": \"展望台\", \"altitude\": \"501\", \"longitude\": \"138.7\", \"latitude\": \"35.3002\", \"videoTime\": 10, \"distance\": \"0.02\", \"image360\": \"images/vr1-2.png\"}"));
            var player = HomeTests.AtHome("rider2@example.com", "password2");
            player.Execute("click btnEvent");
            Assert.True(player.WaitUntil(() => RuntimeData.courseInfo?.ID == "3" && player.Show().Contains("eventScreen/btnSpectator [button]")), player.Show());
            player.Execute("click eventScreen/btnSpectator");
            // The event's map file is not back yet when GameScene starts (the first map of a session, on a slow line).
            var course = RuntimeData.courseInfo;
            RuntimeData.courseInfo = null;
            Assert.True(player.WaitUntil(() => SceneManager.GetActiveScene().name == "GameScene"), player.Show());
            player.Execute("wait 0.5");
            RuntimeData.courseInfo = course;
            Assert.True(player.WaitUntil(() => player.Show().Contains("observationPoints/container/展望台 [button]")), player.Show());
            var video = UnityEngine.Object.FindObjectOfType<ProcessVideo>().GetComponent<UnityEngine.Video.VideoPlayer>();
            Assert.True(player.WaitUntil(() => video.url == course.StreamVideo), video.url);
        }

        /// <summary>rider2 at the event or race map of a course that started a minute ago, its spectate button pressed:
        /// GameScene in the course's room.</summary>
        internal static Player SpectatingTheStarted(GameServer.Server server, int courseId, string screen, string open, string roomName, int mode)
        {
            Shorten(server, courseId);
            server.Store.List("courses").OfType<JsonObject>().First(c => (int)c["id"] == courseId)["startInSeconds"] = -60.0;
            var player = HomeTests.AtHome("rider2@example.com", "password2");
            player.Execute("click " + open);
            Assert.True(player.WaitUntil(() => player.Show().Contains(screen + "/btnSpectator [button]")), player.Show());
            player.Execute($"click {screen}/btnSpectator");
            Assert.True(player.WaitUntil(() => SceneManager.GetActiveScene().name == "GameScene"), player.Show());
            Assert.Equal(roomName, RoomManager.Instance.GameRoom.RoomName);
            Assert.Equal(mode, RoomManager.mode);
            return player;
        }

        [Fact]
        public void TheLiveScreensVRJoinSpectatesTheCourseAtOnce()
        {
            using var server = ServerFixture.Start();
            Shorten(server, 1);
            // The 360 image of the viewpoint 展望台 taken on the shortened course.
            var place = server.Store.List("places").OfType<JsonObject>().First(p => (int)p["id"] == 2);
            (place["latitude"], place["longitude"]) = ("35.3002", "138.7");
            var player = LiveStreamTests.Watching("rider2@example.com", "password2");
            player.Execute("click VRButton");
            Assert.True(player.WaitUntil(() => player.Find("VRContent(Clone)")?.GetComponent<VRContentElement>().course != null), player.Show());
            player.Execute("click VRContent(Clone)/join");
            Assert.True(player.WaitUntil(() => SceneManager.GetActiveScene().name == "GameScene"), player.Show());
            Assert.Equal("VR_1", RoomManager.Instance.GameRoom.RoomName);
            Assert.Equal(5, RoomManager.mode);
            // Mode 5 has no count-down: the spectator's START is answered at once.
            Assert.True(player.WaitUntil(() => GameController.Instance.IsRacing && GameController.Instance.TimeCount > 0, 15f), player.Show());
            Spectates("VR_1");
            // The minimap's pin of a course point with a downloaded 360 image shows that image in place of the video.
            var image = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Courses", "Image360", "1", "vr1-2.png");
            Assert.True(player.WaitUntil(() => System.IO.File.Exists(image) && player.Show().Contains("observationPoints/container/展望台 [button]")), player.Show());
            player.Execute("click observationPoints/container/展望台");
            var view = UnityEngine.Object.FindObjectOfType<View360>().transform;
            Assert.True(player.WaitUntil(() => view.Find("image").gameObject.activeSelf && !view.Find("video").gameObject.activeSelf), player.Show());
            Assert.True(RoomManager.isStreetView);
            // 展望台, some 22 m north of the shortened course's start and 410 m above it: the view stands there.
            Assert.Equal(410f, view.localPosition.y, 1);
            var across = UnityEngine.Vector3.Distance(GPSEncoder.GPSToUCS(35.3f, 138.7f), GPSEncoder.GPSToUCS(35.3002f, 138.7f));
            Assert.Equal(across, new UnityEngine.Vector2(view.localPosition.x, view.localPosition.z).magnitude, 1);
        }

        /// <summary>The client is its room's spectator, not one of its riders, and rides nothing; the room is closed.</summary>
        static void Spectates(string roomName)
        {
            var state = (GameRoomState)RoomServer.Rooms.Single(r => r.RoomName == roomName).State;
            Assert.Empty(state.players);
            Assert.Equal(RoomManager.Instance.GameRoom.GetSessionId(), Assert.Single(state.spectators.Values).sessionId);
            Assert.Null(PlayerManager.Instance.LocalBiker);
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

        static void Shorten(GameServer.Server server, int courseId) =>
            server.Store.List("courses").OfType<JsonObject>().First(c => (int)c["id"] == courseId)["points"] =
                JsonNode.Parse("[[35.3, 138.7, 500], [35.3002, 138.7, 501], [35.3004, 138.7, 503]]");
    }
}
