/*
 * Drives the client from the title scene to the top scene through the login panel, remember-me and
 * quick start, and checks what each step leaves behind. It looks at PlayerPrefs values,
 * RuntimeData lists, the room server's rooms and the screen dump. Each test gets a new player
 * through AtLoginPanel, which also waits for the login button, and signs in through LogIn, which
 * types both fields and clicks. PlayerFixture.Relaunch restarts the player, and the remember-me
 * assertions after each relaunch rely on PlayerPrefs carrying over. Popups are recognised by the
 * "[popup]" marker and the PopupOnlyOK text lines of the dump.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Colyseus.Server;
using Host;
using RoomManager = jp.co.galvivio.Application.RoomManagement.RoomManager;
using WorldRoomState = jp.co.galvivio.Application.RoomManagement.WorldRoomState;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Log in, remember me and quick start, the top screen, and a session ended elsewhere: through the
    /// host's TitleScene and TopScene and the stand-in game server.</summary>
    [Collection("player")]
    public class LoginTests
    {
        [Fact]
        public void ASeededRiderLogsInReachesTheTopScreenAndRides()
        {
            using var server = ServerFixture.Start();
            var player = AtLoginPanel();

            // The remember-me toggle is left untouched here, so its default is in effect.
            LogIn(player, "rider1@example.com", "password1");
            Assert.True(player.WaitUntil(() => Scene() == "TopScene"), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Top/playerName \"ライダー1\"")), player.Show());
            // The icon of the rider's iconId (an index into the icon list), from this sign-in.
            Assert.Contains("Canvas/Top/imgIcon [image UserIcon/icon_02]", player.Show());
            // With remember-me on, the email and password are both saved in PlayerPrefs.
            Assert.Equal("rider1@example.com", PlayerPrefs.GetString("USER_ID"));
            Assert.Equal("password1", PlayerPrefs.GetString("USER_PASSWORD"));
            Assert.Equal(1, PlayerPrefs.GetInt("REMEMBER_ME"));
            // ICON_INDEX 1 matches the icon image icon_02 checked above, so the saved index starts
            // from 0 and the image names start from 01.
            Assert.Equal(1, PlayerPrefs.GetInt("ICON_INDEX"));
            // The lists loaded beside the profile, the store items marked for this rider.
            Assert.Equal(new[] { 1, 0, 0 }, RuntimeData.bicycleStores.Select(b => b.ownerStatus));
            Assert.Equal(new[] { 1, 0, 0 }, RuntimeData.helmetStores.Select(h => h.useStatus));
            Assert.Equal(3, RuntimeData.avatarStores.Length);
            // The ranking points come in the order C, B, A, S.
            Assert.Equal(new[] { "C", "B", "A", "S" }, RuntimeData.rankingPoints.Select(r => r.name));
            Assert.Single(RuntimeData.subscriptionPlans);
            // Without a subscription the rider is not premium.
            Assert.False(RuntimeData.isPremium);

            player.Execute("click btnRide");
            Assert.Equal("HomeScene", Scene());
        }

        [Fact]
        public void AMissingFieldOrAWrongPasswordShowsItsPopupAndStaysOnTheTitle()
        {
            using var server = ServerFixture.Start();
            var player = AtLoginPanel();

            player.Execute("type inputUserID rider1@example.com");
            player.Execute("click loginPanel/btnLogin");
            // Only the user ID was filled in, so the popup asks for every field.
            Assert.Contains("PopupOnlyOK(Clone)/message \"すべてのフィールドに入力してください。\"", player.Show());
            player.Execute("click buttonYes");

            // A wrong password (sent with Enter) forgets the saved credentials.
            PlayerPrefs.SetString("USER_ID", "rider1@example.com");
            PlayerPrefs.SetString("USER_PASSWORD", "password1");
            player.Execute("type inputPassword wrong");
            player.Execute("key Return");
            // The login answer comes back asynchronously, so the test waits for the popup before
            // reading it.
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            var shown = player.Show();
            Assert.Contains("PopupOnlyOK(Clone)/title \"ログインに失敗しました!\"", shown);
            Assert.Contains("PopupOnlyOK(Clone)/message \"ユーザ名またはパスワードは正しくありません。\"", shown);
            Assert.Equal("", PlayerPrefs.GetString("USER_ID"));
            Assert.Equal("", PlayerPrefs.GetString("USER_PASSWORD"));
            player.Execute("click buttonYes");

            // An unknown email gets its own message, different from the wrong-password one.
            player.Execute("type inputUserID nobody@example.com");
            player.Execute("click loginPanel/btnLogin");
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            Assert.Contains("PopupOnlyOK(Clone)/message \"このユーザは存在しません。\"", player.Show());
            Assert.Equal("TitleScene", Scene());
            player.Execute("click buttonYes");

            // The refused sign-ins leave later server errors their own popups: the title, loaded again with the
            // server gone, cannot reach it.
            server.Dispose();
            SceneManager.LoadScene("TitleScene");
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            Assert.Contains("PopupOnlyOK(Clone)/message \"サーバーにアクセスできません。", player.Show());
            // With the server gone, the popup is the "cannot access server" one and not the
            // general server error.
            Assert.DoesNotContain("サーバーエラーが発生しました。", player.Show());
        }

        [Fact]
        public void AnotherRiderStartsFromTheirOwnNewItemListsTheSameRiderKeepsTheActiveOnes()
        {
            using var server = ServerFixture.Start();
            var player = AtLoginPanel();
            // The seen store items: rider 1's active list, and rider 2's list saved at an earlier quit.
            PlayerPrefs.SetString("USER_ID", "rider1@example.com");
            // The active list holds a JSON array of seen item ids. The List key holds such arrays
            // keyed by user id as a string.
            PlayerPrefs.SetString("BicycleStoreItemContainer", "[1]");
            PlayerPrefs.SetString("BicycleStoreItemContainerList", "{\"2\":[1,2]}");

            LogIn(player, "rider1@example.com", "password1");
            Assert.True(player.WaitUntil(() => Scene() == "TopScene"), player.Show());
            // The same rider signs in again, so the active list [1] stays.
            Assert.Equal("[1]", PlayerPrefs.GetString("BicycleStoreItemContainer"));

            player = PlayerFixture.Relaunch(player);
            Assert.True(player.WaitUntil(() => player.Show().Contains("rememberMePanel/btnChangeAccount")), player.Show());
            player.Execute("click btnChangeAccount");
            LogIn(player, "rider2@example.com", "password2");
            Assert.True(player.WaitUntil(() => Scene() == "TopScene"), player.Show());
            // A different rider's sign-in makes that rider's saved list, [1,2] for user 2, the
            // active one.
            Assert.Equal("[1,2]", PlayerPrefs.GetString("BicycleStoreItemContainer"));
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Top/playerName \"ライダー2\"")), player.Show());
        }

        [Fact]
        public void RememberMeOffersQuickStartWhichJoinsTheWorldRoom()
        {
            using var server = ServerFixture.Start();
            var player = AtLoginPanel();
            LogIn(player, "rider2@example.com", "password2");
            Assert.True(player.WaitUntil(() => Scene() == "TopScene"), player.Show());

            player = PlayerFixture.Relaunch(player);
            Assert.True(player.WaitUntil(() => player.Show().Contains("rememberMePanel/txtNickName \"ライダー2\"")), player.Show());
            player.Execute("click btnStart");
            Assert.True(player.WaitUntil(() => Scene() == "TopScene" && player.Show().Contains("Canvas/Top/playerName \"ライダー2\"")), player.Show());
            // The client's world room session must also be listed among the players in the server
            // room's state.
            var session = RoomManager.Instance.WorldRoom.GetSessionId();
            var world = RoomServer.Rooms.Single(r => r.RoomName == "WORLDROOM" && r.Clients.Any(c => c.SessionId == session));
            Assert.Contains(session, ((WorldRoomState)world.State).players.Keys);

            player.Execute("click btnWatch");
            Assert.Equal("LiveStreamScene", Scene());

            // Without remember-me the next launch neither greets the rider nor fills the fields.
            player = PlayerFixture.Relaunch(player);
            Assert.True(player.WaitUntil(() => player.Show().Contains("rememberMePanel/btnChangeAccount")), player.Show());
            player.Execute("click btnChangeAccount");
            player.Execute("click toggleRememberMe");
            LogIn(player, "rider2@example.com", "password2");
            Assert.True(player.WaitUntil(() => Scene() == "TopScene"), player.Show());
            // With remember-me off, the password is not saved.
            Assert.Equal("", PlayerPrefs.GetString("USER_PASSWORD"));
            player = PlayerFixture.Relaunch(player);
            Assert.True(player.WaitUntil(() => player.Show().Contains("notRememberMePanel/btnLogin [button]")), player.Show());
            player.Execute("click notRememberMePanel/btnLogin");
            // The user ID field is empty, so nothing from the earlier sign-in is filled in.
            Assert.Contains("loginPanel/inputUserID [input] \"\"", player.Show());
        }

        [Fact]
        public void TheTopScreenLoadsTheArchiveVideosAndExitSavesTheNewItemLists()
        {
            using var server = ServerFixture.Start();
            var player = AtLoginPanel();
            LogIn(player, "rider1@example.com", "password1");
            Assert.True(player.WaitUntil(() => Scene() == "TopScene"), player.Show());
            // The archive videos load after the top scene opens, so the test waits for
            // IsVideoLoaded before counting them.
            Assert.True(player.WaitUntil(() => TopSceneManager.Instance.IsVideoLoaded));
            Assert.Equal(3, RuntimeData.ArchiveVideos.Count);

            player.Execute("click btnExit");
            Assert.True(player.Quit);
            // On exit the seen-item lists are written under the signed-in rider's id, "1".
            Assert.Equal("{\"1\":[1,2,3]}", PlayerPrefs.GetString("AvatarStoreItemContainerList"));
            Assert.Equal("{\"1\":[1]}", PlayerPrefs.GetString("BicycleGarageItemContainerList"));
        }

        [Fact]
        public void ALaterSignInElsewhereEndsTheSessionWithAPopupBackToTheTitle()
        {
            using var server = ServerFixture.Start();
            var player = AtLoginPanel();
            player.Execute("type inputUserID rider1@example.com");
            player.Execute("type inputPassword password1");
            // Pressed without the typed command's settling frames, so that the rider signs in on another device
            // between the frame that reaches the top screen and the next, in which that screen asks for its music.
            player.Find("loginPanel/btnLogin").GetComponent<UnityEngine.UI.Button>().Press();
            Assert.True(player.WaitUntil(() => Scene() == "TopScene"), player.Show());
            // A second login with the same credentials from outside the client invalidates the
            // client's session.
            using (var other = new HttpClient())
                other.Send(new HttpRequestMessage(HttpMethod.Post, server.Url + "api/login")
                {
                    Content = new StringContent("{\"email\":\"rider1@example.com\",\"password\":\"password1\"}", Encoding.UTF8, "application/json"),
                }).EnsureSuccessStatusCode();
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            var shown = player.Show();
            Assert.Contains("PopupOnlyOK(Clone)/title \"エラー\"", shown);
            Assert.Contains("PopupOnlyOK(Clone)/message \"別の端末でログインされました。タイトル画面に戻ります。\"", shown);

            // The reloaded title reads the 401 and opens the login panel, not the remember-me panel.
            player.Execute("click buttonYes");
            Assert.Equal("TitleScene", Scene());
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            // The remember-me panel is not offered after the forced sign-out.
            Assert.DoesNotContain("rememberMePanel/btnStart", player.Show());
        }

        [Fact]
        public void EnterConfirmsOnlyTheTopPopupAndAPopupItsYesOpensKeepsFurtherOnesOut()
        {
            using var server = ServerFixture.Start();
            var player = AtLoginPanel();
            var confirmed = new System.Collections.Generic.List<string>();
            // The first popup is an OK popup whose confirm callback records "first".
            UIPopupManager.CreatePopup<UIPopupBase>("first", () => confirmed.Add("first"));
            // Each wait gives the popup just created a frame before the next one opens.
            player.Wait(0.1f);
            UIPopupYesNo.Open("second", () =>
            {
                confirmed.Add("second");
                UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", "third");
            });
            player.Wait(0.1f);

            // Return confirms only the top popup, the second one. Its Yes records "second" and
            // opens the third, while the first stays on screen unconfirmed.
            player.Execute("key Return");
            player.Wait(0.1f);
            Assert.Equal(new[] { "second" }, confirmed);
            var shown = player.Show();
            Assert.Contains("PopupOnlyOK(Clone)/message \"first\"", shown);
            Assert.Contains("PopupOnlyOK(Clone)/message \"third\"", shown);
            Assert.DoesNotContain("message \"second\"", shown);
            // While the third popup, opened from the second's Yes, is showing, CreatePopup refuses
            // any further popup and returns null.
            Assert.Null(UIPopupManager.CreatePopup<UIPopupBase>("fourth"));
        }

        static Player AtLoginPanel()
        {
            // The player's output goes to a StringWriter and is not written to the console.
            var player = PlayerFixture.Start(new StringWriter());
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            return player;
        }

        static void LogIn(Player player, string email, string password)
        {
            player.Execute("type inputUserID " + email);
            player.Execute("type inputPassword " + password);
            player.Execute("click loginPanel/btnLogin");
        }

        /// <summary>
        /// Reads the active scene's name, which is what the tests compare.
        /// </summary>
        static string Scene() => SceneManager.GetActiveScene().name;
    }
}
