/*
 * Drives the watch screen end to end through a scripted player. Each test starts its own server,
 * gives rider1 a subscription through Subscribe when it needs one, then logs in and opens the
 * watch scene through Watching. It then clicks and types with player commands and checks the
 * screen dump that Show returns. Assertions match path-and-text lines of that dump, so renaming a
 * GameObject or changing a label breaks them. What plays is read from the Url of the one
 * CanvasWebViewPrefab's web view, where "about:blank" means nothing is loaded. Chat rooms are
 * checked on the room server through RoomServer.Rooms.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Colyseus;
using Colyseus.Server;
using Host;
using Player = Host.Player;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine.SceneManagement;
using Vuplex.WebView;
using Xunit;

namespace Tests
{
    /// <summary>LiveStreamScene (Watch on the top screen): the live on air with its chat, the archive videos by category,
    /// the VR courses; through the host's scenes, the stand-in game server (one live on air, one upcoming) and the room
    /// server's live-chat room. Watching is for subscribers: a test gives rider1 one with the server's test call.</summary>
    [Collection("player")]
    public class LiveStreamTests
    {
        [Fact]
        public void TheLiveOnAirOpensInTheWebViewWithAChatThatTwoRidersShareUntilStopped()
        {
            // The server is disposed when the test ends, so the edits a test makes to its Store
            // stay within that test.
            using var server = ServerFixture.Start();
            // Without this call the watch buttons open the subscription popup instead, as
            // WithoutASubscriptionTheLiveAndTheArchiveVideosOfferIt shows.
            Subscribe(server);
            var player = Watching("rider1@example.com", "password1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("onAir/panel/frame/info/LiveTitle \"朝のライブライド\"")), player.Show());
            var shown = player.Show();
            Assert.Contains("onAir/panel/frame/info/LiveDes \"湖畔コースをコーチと一緒に走る生配信\"", shown);
            Assert.Contains("upcoming/upcomingTitle \"週末ヒルクライム配信\"", shown);
            // The expected start is rebuilt from UTC now plus 7200 seconds, the upcoming live's
            // offset in the server data. The screen must therefore format that start in UTC with
            // zero padding, for example "09:05 start".
            var start = System.DateTime.UtcNow.AddSeconds(7200);
            Assert.Contains($"upcoming/upcomingTime \"{start.Hour:00}:{start.Minute:00} start\"", shown);
            Assert.Contains($"upcoming/upcomingDate \"{start.Year}.{start.Month:00}.{start.Day:00}\"", shown);
            Assert.Contains("scrollLive/content/ItemListVimeo(Clone)/VideoTitle \"朝のライブライド\"", shown);

            player.Execute("click btnWatchLive");
            // An active ChatBox marks the live layout: an archive video opens the same screen
            // without it.
            Assert.True(player.WaitUntil(() => player.Find("WatchVideoScreen/ChatBox")?.activeSelf == true), player.Show());
            // The live's URL from the server's lives list is loaded into the web view as it
            // stands.
            Assert.Equal("https://live.cycle-app.example/1", WebView().Url);
            Assert.Equal("朝のライブライド", player.Find("WatchVideoScreen/VideoTitle").GetComponent<UnityEngine.UI.Text>().text);

            // A second rider in the same room, joined directly.
            var other = new ColyseusClient(RoomManager.Endpoint).Join<ChatRoomState>("LIVE_CHAT_ROOM",
                new Dictionary<string, object> { ["name"] = "ライダー2", ["userId"] = 2, ["iconId"] = 2, ["liveId"] = 1 }).Result;
            // Records every message the second client's room state receives as "name: content",
            // which is the form the player's list shows.
            var heard = new List<string>();
            other.State.chatMessages.OnAdd += (index, message) => heard.Add(message.sender.name + ": " + message.content);
            player.Execute("type ChatContents こんにちは");
            player.Execute("key Return");
            // The player's own line shows in its list and reaches the other client, which proves
            // both are in one room.
            Assert.True(player.WaitUntil(() => player.Show().Contains("LiveChatItem(Clone)/MessageContent \"ライダー1: こんにちは\"")), player.Show());
            Assert.True(player.WaitUntil(() => heard.Contains("ライダー1: こんにちは")), string.Join("\n", heard));
            // Sending clears the input field.
            Assert.Equal("", player.Find("ChatContents").GetComponent<UnityEngine.UI.InputField>().text);
            // A blank line is not sent.
            player.Execute("type ChatContents    ");
            // Only spaces are typed, and the send button is used rather than Return. The count of
            // heard messages stays at one, so a blank line goes out by neither path.
            player.Execute("click BtnSendChat");
            player.Execute("wait 0.3");
            Assert.Single(heard);

            // The other rider's lines, of which the chat keeps the last 30.
            for (var i = 1; i <= 31; i++) other.Send("sendChat", new { content = "line " + i });
            Assert.True(player.WaitUntil(() => player.Show().Contains("MessageContent \"ライダー2: line 31\"")), player.Show());
            shown = player.Show();
            Assert.Equal(30, shown.Split('\n').Count(l => l.Contains("LiveChatItem(Clone)/MessageContent")));
            Assert.DoesNotContain("ライダー1: こんにちは", shown);
            Assert.Contains("MessageContent \"ライダー2: line 2\"", shown);

            player.Execute("click BtnStopWatching");
            // A count of one means only the second client is left, so stopping left the chat room.
            Assert.True(player.WaitUntil(() => RoomServer.Rooms.Single(r => r.RoomName == "LIVE_CHAT_ROOM").Clients.Count == 1), player.Show());
            Assert.True(player.WaitUntil(() => WebView().Url == "about:blank"), player.Show());
            shown = player.Show();
            Assert.DoesNotContain("LiveChatItem(Clone)", shown);
            Assert.DoesNotContain("WatchVideoScreen", shown);
            // After stopping, the main menu's live section is shown again with its watch button.
            Assert.Contains("MainMenu/liveSection/videos/onAir/btnWatchLive [button]", shown);
            other.Leave();
        }

        [Fact]
        public void ALiveRowOpensItsOwnLive()
        {
            using var server = ServerFixture.Start();
            Subscribe(server);
            // The server lists the upcoming live first: the row's index counts the lives on air only.
            var lives = server.Store.List("lives");
            // Moves the on-air live to the end of the list. A row index that counted every live,
            // upcoming ones included, would then open the wrong entry.
            var onAir = lives[0];
            lives.RemoveAt(0);
            lives.Add(onAir);
            var player = Watching("rider1@example.com", "password1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("scrollLive/content/ItemListVimeo(Clone)/btnClick")), player.Show());
            player.Execute("click scrollLive/content/ItemListVimeo(Clone)/btnClick");
            // The null check is needed because the web view may not exist until the row has been
            // clicked and handled.
            Assert.True(player.WaitUntil(() => WebView()?.Url == "https://live.cycle-app.example/1"), WebView()?.Url);
            Assert.Equal("朝のライブライド", player.Find("WatchVideoScreen/VideoTitle").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void OnlyALiveBetweenItsStartAndEndIsOnAirAndOnlyOneBetweenItsNoticeAndStartIsUpcoming()
        {
            using var server = ServerFixture.Start();
            var lives = server.Store.List("lives");
            // The one on air has ended; the upcoming one is not announced yet.
            lives[0]["endInSeconds"] = -60.0;
            // A positive notice offset puts the upcoming live's announcement a minute ahead.
            lives[1]["notifyInSeconds"] = 60.0;
            var player = Watching("rider1@example.com", "password1");
            Assert.True(player.WaitUntil(() => UnityEngine.GameObject.Find("ListLivePlaceHolder") != null), player.Show());
            var shown = player.Show();
            Assert.DoesNotContain("onAir/", shown);
            Assert.DoesNotContain("upcoming/", shown);
            Assert.DoesNotContain("scrollLive/content/ItemListVimeo(Clone)", shown);
            // Lives exist but none qualifies, so the list placeholder shows and not the whole
            // section's empty one.
            Assert.Null(UnityEngine.GameObject.Find("NovideoPlaceholder"));

            // With no lives at all, the section shows its empty placeholder only.
            lives.Clear();
            // Clicking the live tab reads the lives from the server again, so it sees the cleared
            // list.
            player.Execute("click liveButton");
            Assert.True(player.WaitUntil(() => UnityEngine.GameObject.Find("NovideoPlaceholder") != null), player.Show());
            Assert.Null(UnityEngine.GameObject.Find("videos"));
        }

        [Fact]
        public void WithoutASubscriptionTheLiveAndTheArchiveVideosOfferIt()
        {
            using var server = ServerFixture.Start();
            var player = Watching("rider1@example.com", "password1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("onAir/btnWatchLive [button]")), player.Show());
            player.Execute("click btnWatchLive");
            // The subscription popup is checked with no wait, right after the click.
            Assert.Contains("PopupYesNo(Clone)/title \"課金　¥ 1,000円/月（サブスク）\"", player.Show());
            player.Execute("click buttonNo");

            player.Execute("click ArchiveButton");
            Assert.True(player.WaitUntil(() => player.Show().Contains("CateVimeo(Clone)/scrollVimeo/content/ItemListVimeo(Clone)/VideoTitle \"ヒルクライム入門\"")), player.Show());
            player.Execute("click CateVimeo(Clone)/scrollVimeo/content/ItemListVimeo(Clone)/btnClick");
            Assert.Contains("PopupYesNo(Clone)/title \"課金　¥ 1,000円/月（サブスク）\"", player.Show());
            // Refusing the archive video leaves the web view blank and opens no live chat room.
            Assert.Equal("about:blank", WebView().Url);
            Assert.DoesNotContain(RoomServer.Rooms, r => r.RoomName == "LIVE_CHAT_ROOM");
        }

        [Fact]
        public void AnArchiveCategorysMoreListIsSearchedByTitleAndAVideoOpensInTheWebView()
        {
            using var server = ServerFixture.Start();
            Subscribe(server);
            var player = Watching("rider1@example.com", "password1");
            player.Execute("click ArchiveButton");
            Assert.True(player.WaitUntil(() => player.Show().Contains("CateVimeo(Clone)/textTitle \"RACE REPORT\"")), player.Show());

            // RACE REPORT (the "event" category) is the third row; it holds two videos, in descending title order.
            player.Execute("click CateVimeo(Clone)/btnMore#3");
            // The sort button turning interactable is the sign that the detail list has finished
            // loading.
            Assert.True(player.WaitUntil(() => player.Find("detailVimeo/sort").GetComponent<UnityEngine.UI.Button>().interactable), player.Show());
            var rows = Rows(player);
            Assert.Equal(new[] { "富士山一周ライド", "オンラインレース 2025 決勝" }, rows);
            Assert.Contains("detailVimeo/keyS \"RACE REPORT\"", player.Show());

            player.Execute("type detailVimeo/input レース");
            player.Execute("click detailVimeo/search");
            // The search keeps only titles containing the typed word, and the key label shows that
            // word instead of the category name.
            Assert.Equal(new[] { "オンラインレース 2025 決勝" }, Rows(player));
            Assert.Contains("detailVimeo/keyS \"レース\"", player.Show());

            player.Execute("click detailVimeo/list/content/ItemListVimeo(Clone)/btnClick");
            Assert.True(player.WaitUntil(() => WebView().Url == "https://player.vimeo.com/video/100003"), player.Show());
            Assert.Equal("オンラインレース 2025 決勝", player.Find("WatchVideoScreen/VideoTitle").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("年末オンラインレースの決勝アーカイブ", player.Find("WatchVideoScreen/VideoDes").GetComponent<UnityEngine.UI.Text>().text);
            // Archive videos open without the chat box.
            Assert.DoesNotContain("ChatBox", player.Show());

            // Stopping takes the video's fullscreen script off the web view again, so the next video adds no second copy.
            player.Execute("click BtnStopWatching");
            Assert.True(player.WaitUntil(() => WebView().Url == "about:blank"), player.Show());
            // An empty PageLoadScripts means the fullscreen script added for this video was
            // removed when watching stopped.
            Assert.Empty(WebView().PageLoadScripts);
        }

        [Fact]
        public void ATestRidersVRCourseJoinSavesItsImagesAndConnectsAsSpectatorWhileOthersSeeNoVR()
        {
            using var server = ServerFixture.Start();
            var player = Watching("rider1@example.com", "password1");
            // rider1 is offered no VR button; rider2 is.
            Assert.DoesNotContain("VRButton", player.Show());
            // The first player is stopped before a second one is started.
            player.Stop();

            player = Watching("rider2@example.com", "password2");
            player.Execute("click VRButton");
            Assert.True(player.WaitUntil(() => player.Show().Contains("VRContent(Clone)/overview \"湖畔コース\n湖のまわりを走る平坦なコース\"")), player.Show());
            // The card's course file loads after the card shows.
            Assert.True(player.WaitUntil(() => player.Find("VRContent(Clone)").GetComponent<VRContentElement>().course != null));

            player.Execute("click VRContent(Clone)/join");
            Assert.True(player.WaitUntil(() => RoomManager.Instance.GameRoom.RoomName == "VR_1"), player.Show());
            Assert.Equal(5, RoomManager.mode);
            // The VR join uses mode 5 and connects with the clientType option set to SPECTATOR.
            Assert.Equal("SPECTATOR", RoomManager.Instance.GameRoom.Options["clientType"]);
            // The course images are saved under the persistent data path in
            // Courses/Image360/<course id>.
            var images = Path.Combine(UnityEngine.Application.persistentDataPath, "Courses", "Image360", "1");
            // The test waits for the second image and then checks the first without waiting.
            Assert.True(player.WaitUntil(() => File.Exists(Path.Combine(images, "vr1-2.png"))));
            Assert.True(File.Exists(Path.Combine(images, "vr1-1.png")));
        }

        [Fact]
        public void TheOptionScreenOpensItsOwnLicenceAndPasswordScreensWhileItWaitsForThemToClose()
        {
            using var server = ServerFixture.Start();
            var player = Watching("rider1@example.com", "password1");
            var faults = new List<string>();
            // Collects every exception logged while the option screens are opened and closed, so
            // an error that shows no popup still fails the test.
            UnityEngine.Application.LogCallback heard = (message, trace, type) => { if (type == UnityEngine.LogType.Exception) faults.Add(message + trace); };
            UnityEngine.Application.logMessageReceived += heard;
            try
            {
                player.Execute("click LiveStream/btnSetting");
                Assert.Contains("Canvas/optionScreen/btnLicense [button]", player.Show());
                player.Execute("click btnLicense");
                Assert.Contains("Canvas/license/btnClose [button]", player.Show());
                // The option screen is hidden while the licence screen is open.
                Assert.DoesNotContain("Canvas/optionScreen/", player.Show());
                player.Execute("click license/btnClose");
                player.Execute("click optionScreen/btnChangePassword");
                Assert.Contains("Canvas/changePasswordScreen/btnBack [button]", player.Show());
                player.Execute("click changePasswordScreen/btnBack");
                player.Execute("click optionScreen/btnOK");
                player.Execute("wait 0.3");
                var shown = player.Show();
                Assert.DoesNotContain("Canvas/optionScreen/", shown);
                Assert.DoesNotContain("Canvas/license/", shown);
                Assert.True(faults.Count == 0, string.Join("\n", faults));
            }
            finally
            {
                // Removing the handler in finally keeps it from collecting messages in later
                // tests.
                UnityEngine.Application.logMessageReceived -= heard;
            }
        }

        /// <summary>
        /// Calls the server's subscribe endpoint code directly for userId 1 with the first plan,
        /// which skips the purchase screens.
        /// </summary>
        static void Subscribe(GameServer.Server server) =>
            GameServer.Endpoints.Subscribe(server.Store.List("riders").OfType<JsonObject>().First(r => (int)r["userId"] == 1), server.Store.List("plans")[0].AsObject());

        /// <summary>Logs in and opens Watch: the live section shows from the screen's first frame.</summary>
        internal static Player Watching(string email, string password)
        {
            // Starts from the top screen after a full login.
            var player = HomeTests.AtTop(email, password);
            player.Execute("click btnWatch");
            Assert.Equal("LiveStreamScene", SceneManager.GetActiveScene().name);
            Assert.True(player.WaitUntil(() => player.Show().Contains("MainMenu/liveButton [button]")), player.Show());
            return player;
        }

        /// <summary>
        /// Passing true makes FindObjectOfType include inactive objects, so the web view is found
        /// even while its screen is hidden.
        /// </summary>
        static IWebView WebView() => UnityEngine.Object.FindObjectOfType<CanvasWebViewPrefab>(true).WebView;

        /// <summary>The detail list's shown titles, in their order.</summary>
        static string[] Rows(Player player) =>
            player.Show().Split('\n').Where(l => l.Contains("detailVimeo/list/content/ItemListVimeo(Clone)/VideoTitle"))
                .Select(l => l.Substring(l.IndexOf('"') + 1).TrimEnd('"')).ToArray();
    }
}
