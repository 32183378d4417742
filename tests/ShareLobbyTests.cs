using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Colyseus.Server;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    /// <summary>
    /// The "player" collection keeps these tests from running alongside other tests that drive the
    /// one player and its static room state.
    /// </summary>
    [Collection("player")]
    public class ShareLobbyTests
    {
        public ShareLobbyTests(ITestOutputHelper output) { }

        [Fact]
        public void TheLobbyRelaysReadyAndCountsDownToTheRideThatTheReadyRiderJoins()
        {
            using var server = ServerFixture.Start();
            Book(server);
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            var lobby = EnterLobby(player);

            // The local row reaching "準備中" shows the lobby has sent a player list with rider 1 in
            // it; the other booked rider, not in the lobby, shows as waiting to enter.
            Assert.True(player.WaitUntil(() => player.Show().Contains("/state \"準備中\"")), player.Show());
            var shown = player.Show();
            Assert.Contains("joinSRPanel/txtListPlayer \"参加予約者一覧 (2/10)\"", shown);
            Assert.Contains("/state \"入室待ち\"", shown);
            Assert.Contains("joinSRPanel/btnCancel/Text \"参加取り消し\"", shown);

            // A rider who has not booked comes into the lobby and goes again: each refresh of the list makes new rows,
            // and the booked riders' rows stay.
            var guest = new ShareRideLobbyHandler.LobbyPlayer { sessionId = "guest", userId = 3 };
            // Holds the first row. Rebuilding the list destroys it, and a destroyed Unity object
            // compares equal to null, which is what the wait detects.
            var row = player.Find("LobbyPlayerRow(Clone)#1");
            lobby.Broadcast("PLAYER_JOIN", guest);
            Assert.True(player.WaitUntil(() => row == null), player.Show());
            row = player.Find("LobbyPlayerRow(Clone)#1");
            lobby.Broadcast("PLAYER_LEAVE", guest);
            Assert.True(player.WaitUntil(() => row == null), player.Show());
            Assert.Contains("LobbyPlayerRow(Clone)/Nickname \"ライダー2\"", player.Show());
            Assert.Contains("LobbyPlayerRow(Clone)/Nickname \"ライダー1\"", player.Show());

            player.Execute("click btnReady");
            Assert.True(player.WaitUntil(() => player.Show().Contains("/state \"準備完了\"")), player.Show());
            Assert.Contains("joinSRPanel/btnReady/Text \"解除\"", player.Show());
            Assert.False(player.Find("joinSRPanel/btnCancel").GetComponent<UnityEngine.UI.Button>().interactable);

            // Moving the handler's StartAt two seconds ahead starts its count-down. The ready
            // rider must end up in the game room SHARE_RIDE_1, and the server must show exactly
            // one client there.
            lobby.StartAt = DateTime.UtcNow.AddSeconds(2);
            Assert.True(player.WaitUntil(() => RoomManager.mode == 6 && RoomManager.Instance.GameRoom.RoomName == "SHARE_RIDE_1"), player.Show());
            Assert.Contains(RoomServer.Rooms, r => r.RoomName == "SHARE_RIDE_1" && r.Clients.Count == 1);
        }

        [Fact]
        public void ARiderNotReadyIsRemindedThenSentOutOfTheLobbyAtTheStart()
        {
            using var server = ServerFixture.Start();
            Book(server);
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            var lobby = EnterLobby(player);
            Assert.True(player.WaitUntil(() => player.Show().Contains("/state \"準備中\"")), player.Show());

            // Rider 1 is never ready here. Three seconds gives the reminder time to show before
            // the start; at the start the ready button is locked, the lobby room is left and the
            // join panel is hidden.
            lobby.StartAt = DateTime.UtcNow.AddSeconds(3);
            Assert.True(player.WaitUntil(() => player.Show().Contains("まもなくライドを開始します。準備完了ボタンを押してください。")), player.Show());
            Assert.False(player.Find("joinSRPanel/btnReady").GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.True(player.WaitUntil(() => !RoomManager.Instance.LobbyRoom.IsJoined && !UnityEngine.Object.FindObjectOfType<JoinShareRideController>(true).gameObject.activeSelf), player.Show());
            // Waiting past the start shows the ride did not pull the rider in. The mode stays at
            // the free-ride value EnterLobby set, and no game room is joined.
            player.Wait(2);
            Assert.Equal(1, RoomManager.mode);
            Assert.False(RoomManager.Instance.GameRoom.IsJoined);

            // The rider enters the lobby again, is ready this time and rides.
            lobby = EnterLobby(player);
            Assert.True(player.WaitUntil(() => player.Show().Contains("/state \"準備中\"")), player.Show());
            player.Execute("click btnReady");
            Assert.True(player.WaitUntil(() => player.Show().Contains("/state \"準備完了\"")), player.Show());
            lobby.StartAt = DateTime.UtcNow.AddSeconds(2);
            Assert.True(player.WaitUntil(() => RoomManager.Instance.GameRoom.RoomName == "SHARE_RIDE_1"), player.Show());
        }

        [Fact]
        public void HomeCountsDownToTheBookedRideForAPremiumRiderAndNeverShowsSixtySeconds()
        {
            using var server = ServerFixture.Start();
            Book(server);
            // About ten minutes ahead: the seconds shown cross a minute, where the slip showed "MM:60" before "MM:59".
            server.Store.List("shareRides").OfType<JsonObject>().First()["startAt"] = DateTime.UtcNow.AddSeconds(604.9).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
            // An active subscription is what swaps btnShareRideHider for btnCountdown on home.
            Rider(server)["subscription"] = new JsonObject { ["id"] = 1, ["status"] = (int)SubscriptionStatus.Active };
            var player = HomeTests.AtHome("rider1@example.com", "password1");

            Assert.True(player.WaitUntil(() => player.Show().Contains("SharerideCountdown/btnCountdown")), player.Show());
            Assert.DoesNotContain("btnShareRideHider", player.Show());
            var texts = new HashSet<string>();
            // Each poll records the shown text, so a failure lists every reading. The wait stops
            // at the first minute boundary, whether ":59" or the ":60" rejected below.
            Assert.True(player.WaitUntil(() =>
            {
                var text = player.Find("btnCountdown/countdownText").GetComponent<UnityEngine.UI.Text>().text;
                texts.Add(text);
                return text.EndsWith(":59") || text.EndsWith(":60");
            }, 70f), string.Join(", ", texts));
            Assert.Contains(texts, t => t.StartsWith("シェアライド予約中     "));
            Assert.DoesNotContain(texts, t => t.EndsWith(":60"));
        }

        [Fact]
        public void UnderAJapaneseClockAPremiumRiderWithNoBookedRideSeesNoCountdown()
        {
            using var server = ServerFixture.Start();
            Rider(server)["subscription"] = new JsonObject { ["id"] = 1, ["status"] = (int)SubscriptionStatus.Active };
            var zone = Environment.GetEnvironmentVariable("TZ");
            try
            {
                // ClearCachedData makes TimeZoneInfo.Local be read again under the new TZ. The
                // finally block restores the variable (null removes it if it was unset) and clears
                // the cache again, so later tests get the usual zone.
                Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
                TimeZoneInfo.ClearCachedData();
                var player = HomeTests.AtHome("rider1@example.com", "password1");
                // With no booking, the count-down must stay absent for the whole three seconds;
                // WaitUntil returning false is the pass.
                Assert.False(player.WaitUntil(() => player.Show().Contains("SharerideCountdown/btnCountdown"), 3f), player.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void WithoutPremiumTheHiderStaysAndOffersTheSubscription()
        {
            using var server = ServerFixture.Start();
            Book(server);
            var player = HomeTests.AtHome("rider1@example.com", "password1");

            // Without a subscription the hider stays over the count-down, and clicking it offers
            // the subscription instead of the booked ride.
            Assert.True(player.WaitUntil(() => player.Show().Contains("SharerideCountdown/btnShareRideHider")), player.Show());
            player.Execute("click btnShareRideHider");
            Assert.Contains("サブスクリプション購入により", player.Show());
            Assert.DoesNotContain("btnCountdown", player.Show());
        }

        /// <summary>
        /// Returns the Store's own node, so edits made before sign-in are what the server hands the
        /// game.
        /// </summary>
        static JsonObject Rider(GameServer.Server server) => server.Store.List("riders").OfType<JsonObject>().First(r => (int)r["userId"] == 1);

        /// <summary>Rider 1 books ride 1 (hosted by rider 2).</summary>
        static void Book(GameServer.Server server) =>
            server.Store.List("shareRides").OfType<JsonObject>().First()["players"].AsArray()
                .Add(new JsonObject { ["playerId"] = 1, ["registerAt"] = "2024-06-02T09:00:00.000Z" });

        /// <summary>rider2, the host of ride 1, enters its lobby from the share-ride screen's btnJoinSR, is ready, and the
        /// lobby's count-down ends a second later.</summary>
        internal static Host.Player ReadyAtTheStart()
        {
            var player = HomeTests.AtHome("rider2@example.com", "password2");
            player.Execute("click btnFreeRideMode");
            Assert.True(player.WaitUntil(() => player.Show().Contains("ItemListCourse(Clone)/text \"湖畔シェアライド\"")), player.Show());
            player.Execute($"click ItemListCourse(Clone)#{RideTests.Row(player, "湖畔シェアライド")}");
            // Waits for both the focused ride and the join button, since clicking btnJoinSR before
            // ride 1 is focused would join some other lobby.
            Assert.True(player.WaitUntil(() => RuntimeData.currentFocusShareRide?.id == 1 && player.Show().Contains("freerideScreen/btnJoinSR [button]")), player.Show());
            player.Execute("click btnJoinSR");
            Assert.True(player.WaitUntil(() => player.Show().Contains("joinSRPanel/btnReady [button]")), player.Show());
            player.Execute("click btnReady");
            Assert.True(player.WaitUntil(() => player.Show().Contains("/state \"準備完了\"")), player.Show());
            ((ShareRideLobbyHandler)RoomServer.Rooms.Single(r => r.RoomName == "SHARE_RIDE_LOBBY_1")).StartAt = DateTime.UtcNow.AddSeconds(1);
            return player;
        }

        /// <summary>The lobby as btnJoinSR enters it (MapFreeRideScreen): ride 1 focused, its lobby room joined with
        /// the rider's id, and the lobby panel opened once it is.</summary>
        static ShareRideLobbyHandler EnterLobby(Host.Player player)
        {
            // Sets the focused ride and course directly, in place of picking them from the
            // free-ride list.
            RuntimeData.currentFocusShareRide = new ShareRideCourse
            {
                id = 1, title = "湖畔シェアライド", hostId = 2, maxPlayer = 10, startAt = DateTime.UtcNow.AddMinutes(10).ToString("o"),
                course = new Course { id = 1, name = "湖畔コース" },
            };
            RuntimeData.courseInfo = new CourseInfo { ID = "1" };
            // The free-ride map screen (mode 1) holds the list the lobby is entered from.
            RoomManager.mode = 1;
            // Passing true finds the controller while it is still inactive, before the lobby is
            // ready.
            var controller = UnityEngine.Object.FindObjectOfType<JoinShareRideController>(true);
            // The delegate is kept in a variable so the same one can be removed. It is subscribed
            // before QuickConnect so a ready event raised during the connect is not missed.
            Action ready = controller.ShowPanelJoinSR;
            RoomManager.OnLobbyRoomReady += ready;
            RoomManager.QuickConnect("SHARE_RIDE_LOBBY_1", new Dictionary<string, object> { { "userId", RuntimeData.user.info.userId } }, Room.LOBBY_ROOM);
            Assert.True(player.WaitUntil(() => controller.gameObject.activeInHierarchy), player.Show());
            // Unsubscribing once the panel is open stops a later lobby join in the same process
            // from opening the panel through this handler again.
            RoomManager.OnLobbyRoomReady -= ready;
            // Single fails if no room or more than one room is registered under this lobby name.
            return (ShareRideLobbyHandler)RoomServer.Rooms.Single(r => r.RoomName == "SHARE_RIDE_LOBBY_1");
        }
    }
}
