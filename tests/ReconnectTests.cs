/*
 * Drives a training ride, cuts the client's game-room connection from the server side and checks
 * what the DisconnectScreen's reconnect button does. Each test starts a fresh server and reaches a
 * racing GameScene through RideTests.AtTraining. It then finds the server-side GameRoomHandler by
 * the client's session id through Room. The first test drops only this client's connection and
 * expects the same room and session to take it back, the ride to go on and one result to be
 * stored. The second disposes the whole room and expects the screen to stay.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Colyseus.Server;
using jp.co.galvivio.Application.RoomManagement;
using NativeWebSocket;
using Xunit;

namespace Tests
{
    /// <summary>A dropped game room (the room stand-in closes the rider's connection as a network drop would): the
    /// DisconnectScreen shows, its button rejoins the same room under the same session and the ride goes on.</summary>
    [Collection("player")]
    public class ReconnectTests
    {
        /// <summary>
        /// The local rider's Player, found by the session id of the client's current game room. The
        /// null-conditional yields null while no controller holds that id, so it can be polled
        /// before the rider exists.
        /// </summary>
        static Player Local() =>
            PlayerManager.Instance.GetPlayerController(RoomManager.Instance.GameRoom.GetSessionId())?.Player;

        /// <summary>
        /// Single throws unless exactly one GameRoomHandler has a client with this session, so
        /// calling it after the rejoin also shows the session is not held by two rooms.
        /// </summary>
        static GameRoomHandler Room(string session) =>
            RoomServer.Rooms.OfType<GameRoomHandler>().Single(r => r.Clients.Any(c => c.SessionId == session));

        [Fact]
        public void AfterADropTheReconnectButtonRejoinsTheRoomAndTheRiderKeepsItsPlaceToTheFinish()
        {
            using var server = ServerFixture.Start();
            var player = RideTests.AtTraining(server, "rider2@example.com", "password2");
            Assert.True(player.WaitUntil(() => GameController.Instance != null && GameController.Instance.IsRacing, 20f), player.Show());
            // Twenty speed-up presses start the rider moving, which the distance wait below needs.
            for (var i = 0; i < 20; i++) player.Execute("click btnSpeedUp");
            Assert.True(player.WaitUntil(() => Local()?.distance > 5), player.Show());
            Assert.DoesNotContain("DisconnectScreen", player.Show());

            var session = RoomManager.Instance.GameRoom.GetSessionId();
            var room = Room(session);
            // Only this client's connection is closed, with the abnormal-closure code, so the
            // client sees a dropped connection rather than a leave of its own.
            room.Clients.Single(c => c.SessionId == session).Leave((int)WebSocketCloseCode.Abnormal);
            Assert.True(player.WaitUntil(() => player.Show().Contains("DisconnectScreen/btnReconnect [button]")), player.Show());
            // The distance reached at the drop. A later distance beyond it shows the ride resumed
            // from there.
            var place = Local().distance;

            player.Execute("wait 0.1");
            player.Execute("click btnReconnect");
            Assert.True(player.WaitUntil(() => !player.Show().Contains("DisconnectScreen")), player.Show());
            // Same checks for the same instance, not merely an equal room: the rejoin must land in
            // the room that was dropped.
            Assert.Same(room, Room(session));
            Assert.Single(room.Clients, c => c.SessionId == session);
            // The player count reads as the string "1", so the rejoined client was not added as a
            // second rider.
            Assert.Equal("1", PlayerManager.Instance.GetNumberPlayer());
            Assert.True(player.WaitUntil(() => Local().distance > place), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("canvasResult/btnBack [button]"), 30f), player.Show());
            player.Execute("click canvasResult/btnBack");
            // Exactly one result for user 2 on course 7: the drop and rejoin neither add a second
            // record nor lose it.
            Assert.Single(server.Store.List("results").OfType<JsonObject>().Where(r => (int)r["userId"] == 2 && (int)r["courseId"] == 7));
        }

        [Fact]
        public void WhenTheRoomIsGoneTheReconnectFailsAndTheScreenStays()
        {
            using var server = ServerFixture.Start();
            var player = RideTests.AtTraining(server, "rider2@example.com", "password2");
            Assert.True(player.WaitUntil(() => GameController.Instance != null && GameController.Instance.IsRacing, 20f), player.Show());
            // The server closes the room: its riders' connections close (4000), not by their leave.
            var room = Room(RoomManager.Instance.GameRoom.GetSessionId());
            room.Disconnect();
            Assert.True(player.WaitUntil(() => player.Show().Contains("DisconnectScreen/btnReconnect [button]")), player.Show());
            player.Execute("wait 0.1");
            player.Execute("click btnReconnect");
            // Half a second gives the failed attempt time to come back before the screen is
            // checked again.
            player.Execute("wait 0.5");
            Assert.Contains("DisconnectScreen/btnReconnect [button]", player.Show());
            // The disposed room is no longer listed by RoomServer, so the reconnect has no room to
            // join.
            Assert.DoesNotContain(room, RoomServer.Rooms);
        }
    }
}
