using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Colyseus;
using jp.co.galvivio.Application.RoomManagement;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The ride's HUD and the other riders: the stats panels, the graphs and the pedalling loop follow the
    /// local rider; a second rider (a client that joins the game room directly, as another rider) shows in the riders' list, can be liked,
    /// and the status board tells of its finish, the places it passes and its leaving; a race's spectator follows a
    /// clicked rider.</summary>
    [Collection("player")]
    public class HudTests
    {
        [Fact]
        public void TheHudFollowsTheBikeAndASecondRiderIsListedLikedAndAnnouncedAtItsFinish()
        {
            using var server = ServerFixture.Start();
            var player = RideTests.AtTraining(server, "rider1@example.com", "password1", bike: true);
            Assert.True(player.WaitUntil(() => GameController.Instance != null && GameController.Instance.IsRacing, 20f), player.Show());
            var guest = Guest(player, 40, 2, "ライダー2");

            // The bike's 25.5 km/h (sent rounded), 90 rpm and 140 bpm on both stats panels, its echoed 200 W (3.1 W/kg of
            // the rider's 65 kg) and the slope of the rising course; the speed graph's newest point; the pedalling loop plays.
            Assert.True(player.WaitUntil(() => Regex.IsMatch(player.Show(), "newStatsComponent/SlopePercent \"[1-9][0-9.]* °\"")
                && Regex.IsMatch(player.Show(), "newStatsComponent/PowerValue \"[1-9]"), 15f), player.Show());
            var show = player.Show();
            Assert.Contains("newStatsComponent/SpeedValue \"26\"", show);
            Assert.Contains("newStatsComponent/PowerValue \"200\"", show);
            Assert.Contains("newStatsComponent/PWValue \"3.1\"", show);
            Assert.Contains("statsComponent/speed/progress \"26km/h\"", show);
            Assert.Contains("statsComponent/cadence/progress \"90rpm\"", show);
            Assert.Contains("statsComponent/heart \"140\"", show);
            Assert.Contains("statsComponent/nameCourse \"峠ヒルクライムトレーニング\"", show);
            Assert.Contains("newStatsComponent/angleIcon [image goUp]", show);
            Assert.True(player.WaitUntil(() => UnityEngine.Object.FindObjectOfType<GraphSpeedComponent>().GetComponentInChildren<UnityEngine.UI.Extensions.UILineRenderer>().Points[0].y > 0), player.Show());
            var loop = SoundManager.Instance.BicycleRunSource;
            Assert.True(loop.isPlaying && loop.loop && loop.clip == SoundManager.Instance.bicycleRunClips[0]);

            // Two rows: the rider's own and the guest's with its name; "2 入".
            Assert.True(player.WaitUntil(() => player.Show().Contains("PlayerJoin \"<size=30>2</size> 入\"")), player.Show());
            Assert.Contains("PlayerItem(Clone)/nickname \"ライダー2\"", player.Show());
            Assert.Contains("PlayerItem(Clone)/nickname \"ライダー1\"", player.Show());
            // The guest's model rides in a lane, listed in that lane.
            var other = PlayerManager.Instance.GetPlayerController(guest.SessionId).CurrentBikePlayer;
            Assert.True(player.WaitUntil(() => other.GetComponentInChildren<ModelPlayerComponent>().customPlayer.name == "BlankPlayerModel(Clone)"
                && Enumerable.Range(0, 3).Any(lane => ListPlayerPanel.Instance.GetPlayerInLane(lane).Contains(other))), player.Show());

            // A like of the guest's row reaches the guest with the liker's session id.
            string liked = null;
            guest.OnMessage<string>("LIKE_PLAYER", s => liked = s);
            var row = ListPlayerPanel.Instance.playerItems.Single(i => i.player.name == "ライダー2");
            row.btnLike.onClick.Invoke();
            Assert.True(player.WaitUntil(() => liked != null), player.Show());
            Assert.Equal(RoomManager.Instance.GameRoom.GetSessionId(), liked);

            // The guest at 40 km/h finishes first: the board tells of it.
            Assert.True(player.WaitUntil(() => player.Show().Contains("\"ライダー2さんが1位でゴールしました！\""), 15f), player.Show());
            guest.Leave();
        }

        [Fact]
        public void TheBoardTellsOfAPlacePassedAndALeavingRiderWhoseRowGoesAndALikeReachesTheOwnRow()
        {
            using var server = ServerFixture.Start();
            server.Store.List("places").Add(JsonNode.Parse("{\"id\": 70, \"courseId\": 7, \"name\": \"峠の茶屋\", \"description\": \"\", \"latitude\": \"35.3001\", \"longitude\": \"138.7\", \"altitude\": \"500\", \"videoTime\": 2}"));
            var player = RideTests.AtTraining(server, "rider2@example.com", "password2");
            Assert.True(player.WaitUntil(() => GameController.Instance != null && GameController.Instance.IsRacing, 20f), player.Show());
            var guest = Guest(player, 20, 1, "ライダー1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("PlayerJoin \"<size=30>2</size> 入\"")), player.Show());

            // The guest passes the place 2 s into the video (about 14 m).
            Assert.True(player.WaitUntil(() => player.Show().Contains("\"ライダー1さんが峠の茶屋を通過しました。\""), 10f), player.Show());

            // The guest likes the rider: the rider's own row plays the like.
            guest.Send("LIKE_PLAYER", new { sessionId = RoomManager.Instance.GameRoom.GetSessionId() });
            var own = ListPlayerPanel.Instance.localPlayer;
            Assert.True(player.WaitUntil(() => own.GetComponentInChildren<UnityEngine.Animator>().GetBool("Liked")), player.Show());

            // The guest leaves: its row goes and the board tells of it.
            guest.Leave();
            Assert.True(player.WaitUntil(() => player.Show().Contains("\"ライダー1さん が退出しました。\"")), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("PlayerJoin \"<size=30>1</size> 入\"")), player.Show());
            Assert.DoesNotContain("nickname \"ライダー1\"", player.Show());
        }

        [Fact]
        public void FinishesToldTogetherShowOneAfterAnotherOnTheBoard()
        {
            using var server = ServerFixture.Start();
            var player = RideTests.AtTraining(server, "rider2@example.com", "password2");
            Assert.True(player.WaitUntil(() => GameController.Instance != null && GameController.Instance.IsRacing, 20f), player.Show());

            // Three other riders finish at once: the first pop-up shows, the other two wait for it and follow, each
            // going on to the history.
            var room = Colyseus.Server.RoomServer.Rooms.Single(r => r.RoomName == "TRAINING_7");
            foreach (var (userId, name) in new[] { (11, "A"), (12, "B"), (13, "C") })
                room.Broadcast("MESSAGE", new JObject
                {
                    ["type"] = "PLAYER_FINISH",
                    ["data"] = new JObject { ["userId"] = userId, ["name"] = name, ["rank"] = userId - 10, ["distance"] = 100000f },
                });
            Assert.True(player.WaitUntil(() => player.Show().Contains("\"Cさんが3位でゴールしました！\""), 15f), player.Show());
            Assert.Equal(new[] { "\"Aさんが1位でゴールしました！\"", "\"Bさんが2位でゴールしました！\"" },
                TrainingTests.Lines(player.Show(), "HistoryMessageItem(Clone)/text").OrderBy(l => l));
        }

        [Fact]
        public void ARaceSpectatorFollowsAClickedRiderAndGoesBackToTheFreeView()
        {
            using var server = ServerFixture.Start();
            var player = WaysInTests.SpectatingTheStarted(server, 6, "raceScreen", "btnRace", "RACE_6", 3);
            var guest = Guest(player, 2, 1, "ライダー1", "RACE_6");
            var game = GameController.Instance;
            var bike = PlayerManager.Instance.GetPlayerController(guest.SessionId);
            var view = UnityEngine.Object.FindObjectOfType<View360>().transform;
            // A slow rider's row shows and its model loads from its entity while it rides, though the spectator has no
            // rider of its own to measure distances from.
            Assert.True(player.WaitUntil(() => player.Show().Contains("PlayerItem(Clone)/nickname \"ライダー1\"")
                && bike.GetComponentInChildren<ModelPlayerComponent>().customPlayer.name == "BlankPlayerModel(Clone)"), player.Show());
            Assert.Null(game.currentView);

            // The row's click puts the camera on the rider's bike and offers the way back.
            player.Execute("click PlayerItem(Clone)");
            Assert.True(player.WaitUntil(() => game.currentView == bike.gameObject), player.Show());
            Assert.True(view.IsChildOf(bike.transform));
            Assert.Contains("btnBackMainPlayer [button]", player.Show());

            player.Execute("click btnBackMainPlayer");
            Assert.True(player.WaitUntil(() => game.currentView == null && !view.IsChildOf(bike.transform)), player.Show());
            guest.Leave();
        }

        /// <summary>A second rider in the ride's room (through the Colyseus client), riding at the given speed.</summary>
        internal static ColyseusRoom<GameRoomState> Guest(Host.Player player, float speed, int userId, string name, string roomName = "TRAINING_7")
        {
            var guest = new ColyseusClient("ws://127.0.0.1").Join<GameRoomState>(roomName,
                new Dictionary<string, object> { { "name", name }, { "userId", userId } }).Result;
            guest.OnMessage<object>("START", _ => { });
            guest.OnMessage<object>("MESSAGE", _ => { });
            guest.Send("START");
            // As a rider's PlayerController does: its entity (avatar, bicycle, colour, gender) at once, then the same again
            // on every tick.
            var entity = new Entity { id = "Player_" + guest.SessionId, type = "SYNC_OBJECT" };
            foreach (var attribute in new[] { "AVATAR", "BICYCLE", "BICYCLECOLOR", "GENDER" })
                entity.AddAttributeValue(attribute, "STRING", attribute == "BICYCLECOLOR" ? "a" : "1");
            guest.Send("CREATE_ENTITY", entity.OptimizeDataToSend());
            Assert.True(player.WaitUntil(() => PlayerManager.Instance.GetPlayerController(guest.SessionId) != null), player.Show());
            guest.Send("UPDATE_ENTITY", entity.OptimizeDataToSend());
            guest.Send("UPDATE_POSITION", new { speed });
            return guest;
        }
    }
}
