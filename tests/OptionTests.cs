/*
 * Drives HomeScene's option screen through the host's player and checks each effect where it
 * lands: PlayerPrefs, Screen, SoundManager's audio sources, the URLs EngineHost records, and the
 * server store. AtOptions signs a rider in and opens the screen. LogOut posts straight to the
 * server's logout endpoint with a token saved earlier, so a 401 proves that the client's sign-out
 * or account deletion ended that token on the server.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The option screen of HomeScene (OptionCanvas): volumes, resolution and screen mode, defaults, links,
    /// licences, end game; log out and account deletion (WELVOVEX_quit), through the host's scenes and the stand-in
    /// game server.</summary>
    [Collection("player")]
    public class OptionTests
    {
        [Fact]
        public void TheSettingsAreSavedAndFollowedAndTheLinksLicencesAndEndGameWork()
        {
            using var server = ServerFixture.Start();
            var player = AtOptions("rider1@example.com", "password1");
            var shown = player.Show();
            // These are the starting values for a fresh persistent data folder: music 0.1, sound
            // 0.2, resolution index 0, full screen.
            Assert.Contains("optionScreen/musicSlider [slider 0.1]", shown);
            Assert.Contains("optionScreen/soundSlider [slider 0.2]", shown);
            Assert.Contains("optionScreen/resolutionDropDown [dropdown 0] \"1080p\"", shown);
            Assert.Contains("ScreenMode/fullScreenToggle [toggle on]", shown);

            player.Execute("select musicSlider 0.5");
            player.Execute("select soundSlider 0.6");
            // PlayerPrefs keeps the slider value as set, but the sources are scaled: music 0.5
            // plays at 0.25, effects stay at 0.6, and the bicycle sound gets 0.15, a quarter of
            // 0.6, compared to 5 decimals for float rounding.
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("MUSIC_VOLUME"));
            Assert.Equal(0.25f, SoundManager.Instance.MusicSource.volume);
            Assert.Equal(0.6f, SoundManager.Instance.EffectsSource.volume);
            Assert.Equal(0.15f, SoundManager.Instance.BicycleRunSource.volume, 5);
            player.Execute("select resolutionDropDown 1");
            // Dropdown index 1 sets 720 lines, keeps full screen, and stores the index.
            Assert.Equal((720, true, 1), (Screen.height, Screen.fullScreen, PlayerPrefs.GetInt("VIDEO_RESOLUTION")));

            // In full screen at 720 lines, a focused field's IME window stands inside the 720-line screen: the fixer
            // reads the chosen resolution (VIDEO_RESOLUTION), not a 1080-line one.
            player.Execute("click btnGiftCode");
            var field = player.Find("giftcodePanel/giftCodeInputField").GetComponent<InputField>();
            var ime = EventSystem.current.currentInputModule.input;
            field.ActivateInputField();
            // Activating the field runs asynchronously, so frames run until the input module has a
            // composition position.
            Assert.True(player.WaitUntil(() => ime.compositionCursorPos != Vector2.zero));
            // With 720 lines the y position must fall within 1 to 719.
            Assert.InRange(ime.compositionCursorPos.y, 1f, Screen.height - 1f);
            // Deactivated so that later commands are not typed into the gift code field.
            field.DeactivateInputField();

            player.Execute("click windowToggle");
            // Window mode keeps the 720 lines and stores FULLSCREEN as 0.
            Assert.Equal((720, false, 0), (Screen.height, Screen.fullScreen, PlayerPrefs.GetInt("FULLSCREEN")));
            Assert.Contains("ScreenMode/fullScreenToggle [toggle off]", player.Show());
            player.Execute("click btnSetDefault");
            Assert.Equal((0.1f, 0.2f), (PlayerPrefs.GetFloat("MUSIC_VOLUME"), PlayerPrefs.GetFloat("SOUND_VOLUME")));
            // Defaults put back both volumes, resolution index 0 (1080 lines) and full screen, and
            // store them.
            Assert.Equal((1080, true, 0, 1), (Screen.height, Screen.fullScreen, PlayerPrefs.GetInt("VIDEO_RESOLUTION"), PlayerPrefs.GetInt("FULLSCREEN")));

            player.Execute("click btnPolicy");
            player.Execute("click btnService");
            // The host records the URLs it was asked to open, in order: policy first, then terms.
            Assert.Equal(new[] { "http://cycle-app.example/privacypolicy/", "https://cycle-app.example/terms/" }, EngineHost.OpenedURLs);
            player.Execute("click btnLicense");
            Assert.True(player.Find("Canvas/license").activeSelf);
            // The licence view replaces the option screen; none of the option screen's objects
            // show.
            Assert.DoesNotContain("Canvas/optionScreen/", player.Show());
            player.Execute("click license/btnClose");
            Assert.DoesNotContain("Canvas/license/", player.Show());
            player.Execute("click btnOK");
            // OK closes the option screen.
            Assert.DoesNotContain("Canvas/optionScreen/", player.Show());

            player.Execute("click btnMenu");
            player.Execute("click menu/btnSetting");
            player.Execute("click btnEndGame");
            Assert.Contains("PopupYesNo(Clone)/title \"ゲーム終了\"", player.Show());
            player.Execute("click buttonYes");
            // Yes on the end-game popup makes the player quit.
            Assert.True(player.Quit);
        }

        [Fact]
        public void LoggingOutEndsTheTokenForgetsTheSignInAndOpensTheTitlesSignIn()
        {
            using var server = ServerFixture.Start();
            var player = AtOptions("rider1@example.com", "password1");
            // The token is saved now because sign-out sets RuntimeData.user to null.
            var token = RuntimeData.user.AccessToken;

            player.Execute("click btnLogout");
            Assert.True(player.WaitUntil(() => player.Show().Contains("notRememberMePanel/btnLogin [button]")), player.Show());
            Assert.DoesNotContain("rememberMePanel/btnStart", player.Show());
            Assert.Null(RuntimeData.user);
            // Both saved sign-in values are emptied, so the title offers the manual login instead
            // of a start button.
            Assert.Equal(("", ""), (PlayerPrefs.GetString("USER_ID"), PlayerPrefs.GetString("USER_PASSWORD")));
            // The server refuses the old token, so the sign-out ended it there too.
            Assert.Equal(HttpStatusCode.Unauthorized, LogOut(server, token));
        }

        [Fact]
        public void DeletingTheAccountAfterYesRemovesTheRiderWhoCanNoLongerSignIn()
        {
            using var server = ServerFixture.Start();
            var player = AtOptions("rider2@example.com", "password2");
            var token = RuntimeData.user.AccessToken;
            player.Execute("click btnDelete");
            Assert.Contains("PopupYesNo(Clone)/title \"退会確認\"", player.Show());
            player.Execute("click buttonNo");
            // No deletes nothing; rider 2 is still in the store.
            Assert.NotNull(server.Store.Rider(2));

            player.Execute("click btnDelete");
            player.Execute("click buttonYes");
            // The sign-out after it finds the token ended: the title opens its login panel under the 401 popup.
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            // After the deletion the client's session check gets a 401 and shows the popup for a
            // sign-in elsewhere.
            Assert.Contains("PopupOnlyOK(Clone)/message \"別の端末でログインされました。タイトル画面に戻ります。\"", player.Show());
            Assert.Null(server.Store.Rider(2));
            Assert.Null(RuntimeData.user);
            // The token died with the account.
            Assert.Equal(HttpStatusCode.Unauthorized, LogOut(server, token));

            // Dismissing the popup returns the title to its start panel.
            player.Execute("click buttonYes");
            Assert.True(player.WaitUntil(() => player.Show().Contains("notRememberMePanel/btnLogin [button]")), player.Show());
            player.Execute("click notRememberMePanel/btnLogin");
            player.Execute("type inputUserID rider2@example.com");
            player.Execute("type inputPassword password2");
            player.Execute("click loginPanel/btnLogin");
            // Signing in with the deleted account's details is refused as an unknown user, and the
            // client stays on the title scene.
            Assert.True(player.WaitUntil(() => player.Show().Contains("PopupOnlyOK(Clone)/message \"このユーザは存在しません。\"")), player.Show());
            Assert.Equal("TitleScene", SceneManager.GetActiveScene().name);
        }

        static Player AtOptions(string email, string password)
        {
            var player = HomeTests.AtHome(email, password);
            player.Execute("click btnSettingGroup/btnSetting");
            return player;
        }

        static HttpStatusCode LogOut(GameServer.Server server, string token)
        {
            using var client = new HttpClient();
            // A new client per call, disposed at the end; Send is synchronous, so only the status
            // code comes back.
            var request = new HttpRequestMessage(HttpMethod.Post, server.Url + "api/logout");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client.Send(request).StatusCode;
        }
    }
}
