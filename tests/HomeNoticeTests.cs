using System.Linq;
using System.Text.Json.Nodes;
using Colyseus.Server;
using Cysharp.Threading.Tasks;
using Host;
using RoomManager = jp.co.galvivio.Application.RoomManagement.RoomManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>HomeScene's world-room notices and join buttons (NotificationDetection, JoinButtonCheck) and its
    /// maintenance poll (MaintenanceTracking), through the host's scenes, the stand-in game server and the world
    /// room. rider1 is registered for event 3, which starts two minutes after the server is asked.</summary>
    [Collection("player")]
    public class HomeNoticeTests
    {
        [Fact]
        public void AnOpeningNoticeOfARegisteredEventShowsThePopupAndTheJoinButtonsWhichJoinItsRoom()
        {
            using var server = ServerFixture.Start();
            var player = AtHomeInTheWorldRoom();
            Assert.DoesNotContain("joinButtons/btnDemo", player.Show());

            Notify("EVENT_OPEN", JsonUtility.ToJson(RuntimeData.registeredEvents.Single(e => e.id == 3)));
            Assert.True(player.WaitUntil(() => player.Show().Contains("notificationPopup/headerText \"イベントが始まる通知\"")), player.Show());
            var shown = player.Show();
            Assert.Contains("notificationPopup/overviewText \"みんなで湖畔を走るイベント\"", shown);
            // Without a connected device the join button is shown but disabled; the demo button joins.
            Assert.Contains("joinButtons/btnJoinEvent [button disabled]", shown);
            Assert.Contains("joinButtons/btnDemo [button]", shown);

            player.Execute("click joinButtons/btnDemo");
            Assert.True(player.WaitUntil(() => InGameRoom("EVENT_3")), player.Show());
            Assert.True(BLEManager.Instance.IsDemo);
            Assert.Equal(2, RoomManager.mode);
        }

        [Fact]
        public void AnOpeningNoticeOfARegisteredRaceShowsThePopup()
        {
            using var server = ServerFixture.Start();
            server.Store.List("reservations").Add(new JsonObject { ["courseId"] = 6, ["userId"] = 1 });
            var player = AtHomeInTheWorldRoom();
            // Home reads the registered races as well as the events.
            Assert.True(player.WaitUntil(() => RuntimeData.registeredRaces != null), player.Show());

            Notify("RACE_OPEN", JsonUtility.ToJson(RuntimeData.registeredRaces.Single(r => r.id == 6)));
            Assert.True(player.WaitUntil(() => player.Show().Contains("notificationPopup/headerText \"レースが始まる通知\"")), player.Show());
            Assert.Contains("notificationPopup/overviewText \"峠を駆け上がるレース\"", player.Show());
        }

        [Fact]
        public void UnderMaintenanceTheHomeShowsTheMaintenancePopup()
        {
            using var server = ServerFixture.Start();
            var player = AtTop();
            server.Store.Maintenance = true;

            // The poll asks once as home starts, then every 30 s.
            player.Execute("click btnRide");
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            Assert.Contains("PopupOnlyOK(Clone)/title \"メンテナンス\"", player.Show());
            Assert.Contains("メンテナンス中です。", player.Show());
        }

        [Fact]
        public void ANoticeOfAnEventTheRiderIsNotRegisteredForShowsNothing()
        {
            using var server = ServerFixture.Start();
            var player = AtHomeInTheWorldRoom();

            Notify("EVENT_OPEN", new JsonObject { ["id"] = 4, ["name"] = "峠ヒルクライムイベント" }.ToJsonString());
            // The notice's course becomes the focused one whether or not the rider registered for it.
            Assert.True(player.WaitUntil(() => RuntimeData.curentFocusCourse?.id == 4), player.Show());
            var shown = player.Show();
            Assert.DoesNotContain("notificationPopup/headerText", shown);
            Assert.DoesNotContain("joinButtons/", shown);
        }

        [Fact]
        public void TheJoinButtonsShowForARegisteredEventStartingWithinThreeMinutesNotForOneADayAhead()
        {
            using var server = ServerFixture.Start();
            var reservations = server.Store.List("reservations");
            reservations.Clear();
            reservations.Add(new JsonObject { ["courseId"] = 4, ["userId"] = 1 });
            var player = AtTop();

            // The lists a map screen read earlier, checked as home opens.
            LoadRegisteredCourses(player);
            Assert.Equal(4, Assert.Single(RuntimeData.registeredEvents).id);
            player.Execute("click btnRide");
            Assert.Equal("HomeScene", SceneManager.GetActiveScene().name);
            Assert.DoesNotContain("joinButtons/", player.Show());

            player.Execute("click btnBackTop");
            reservations.Add(new JsonObject { ["courseId"] = 3, ["userId"] = 1 });
            LoadRegisteredCourses(player);
            player.Execute("click btnRide");
            Assert.Equal("HomeScene", SceneManager.GetActiveScene().name);
            var shown = player.Show();
            Assert.Contains("joinButtons/btnJoinEvent [button disabled]", shown);
            Assert.Contains("joinButtons/btnDemo [button]", shown);
        }

        [Fact]
        public void WithAConnectedDeviceTheNoticesJoinButtonJoinsWithTheDevice()
        {
            using var server = ServerFixture.Start();
            var player = AtHomeInTheWorldRoom();
            RideTests.ConnectBike(player);
            player.Execute("click btnFinishScreen");

            Notify("EVENT_OPEN", JsonUtility.ToJson(RuntimeData.registeredEvents.Single(e => e.id == 3)));
            Assert.True(player.WaitUntil(() => player.Show().Contains("joinButtons/btnJoinEvent [button]")), player.Show());
            player.Execute("click joinButtons/btnJoinEvent");
            Assert.True(player.WaitUntil(() => InGameRoom("EVENT_3")), player.Show());
            Assert.False(BLEManager.Instance.IsDemo);
        }

        [Fact]
        public void TheRacesJoinButtonNeedsADeviceAsTheEventsDoes()
        {
            using var server = ServerFixture.Start();
            var reservations = server.Store.List("reservations");
            reservations.Clear();
            reservations.Add(new JsonObject { ["courseId"] = 6, ["userId"] = 1 });
            server.Store.List("courses").OfType<JsonObject>().Single(c => (int)c["id"] == 6)["startInSeconds"] = 120.0;
            var player = AtTop();
            LoadRegisteredCourses(player);
            player.Execute("click btnRide");
            var shown = player.Show();
            Assert.Contains("joinButtons/btnJoinEvent [button disabled]", shown);
            Assert.Contains("joinButtons/btnDemo [button]", shown);
        }

        [Fact]
        public void ACourseNoticeCountsTheCoursesAgain()
        {
            using var server = ServerFixture.Start();
            RuntimeData.courseCount = 0;
            var player = AtHomeInTheWorldRoom();
            var courses = server.Store.List("courses");
            var count = courses.Count;
            Assert.True(player.WaitUntil(() => RuntimeData.courseCount == count), player.Show());

            courses.Add(new JsonObject { ["id"] = 100, ["name"] = "新しいコース", ["type"] = 0 });
            Notify("COURSE_CREATE", new JsonObject { ["id"] = 100, ["name"] = "新しいコース" }.ToJsonString());
            Assert.True(player.WaitUntil(() => RuntimeData.courseCount == count + 1), player.Show());
        }

        /// <summary>rider1 signed in on the login panel, at the top screen; the registered lists and the focused course
        /// as a new program has them.</summary>
        static Player AtTop()
        {
            RuntimeData.registeredEvents = null;
            RuntimeData.registeredRaces = null;
            RuntimeData.curentFocusCourse = null;
            return HomeTests.AtTop("rider1@example.com", "password1");
        }

        /// <summary>rider1 at home, in the world room that signing in joins, once home has read the registered events.</summary>
        static Player AtHomeInTheWorldRoom()
        {
            var player = AtTop();
            player.Execute("click btnRide");
            Assert.True(player.WaitUntil(() => RoomManager.Instance.WorldRoom.IsJoined && RuntimeData.registeredEvents != null), player.Show());
            return player;
        }

        /// <summary>The rider's registered events and races, read as the event and race map screens read them.</summary>
        static void LoadRegisteredCourses(Player player)
        {
            var events = Networking.Api.Event.GetRegisteredEvents();
            var races = Networking.Api.Race.GetRegisteredRaces();
            Assert.True(player.WaitUntil(() => events.Status.IsCompleted() && races.Status.IsCompleted()));
            RuntimeData.registeredEvents = events.GetAwaiter().GetResult();
            RuntimeData.registeredRaces = races.GetAwaiter().GetResult();
        }

        /// <summary>The rider's world room tells its riders about a course (the body is the course as JSON).</summary>
        internal static void Notify(string type, string course)
        {
            var session = RoomManager.Instance.WorldRoom.GetSessionId();
            var world = RoomServer.Rooms.Single(r => r.RoomName == "WORLDROOM" && r.Clients.Any(c => c.SessionId == session));
            world.Broadcast("NOTIFICATION", new Notification { type = type, body = course });
        }

        /// <summary>Whether the rider's game room is the room of that name on the room server.</summary>
        static bool InGameRoom(string name)
        {
            var session = RoomManager.Instance.GameRoom.GetSessionId();
            return session != null && RoomServer.Rooms.Any(r => r.RoomName == name && r.Clients.Any(c => c.SessionId == session));
        }
    }
}
