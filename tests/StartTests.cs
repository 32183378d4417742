/*
 * Drives the launch of TitleScene: what it shows with no server, with a matching release record,
 * another asset hash, a newer application version or no record, and how saved PlayerPrefs pick the
 * title panel. Each test edits the server's appVersions list before starting the player, since the
 * launch reads it. Relaunches keep PlayerPrefs and downloaded files, so later steps see what
 * earlier ones saved.
 */
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The start of the program, through the host's TitleScene.</summary>
    [Collection("player")]
    public class StartTests
    {
        [Fact]
        public void WithNoServerTheConnectionPopupLeadsBackToTheTitle()
        {
            // Nothing listens on the settings' port: every request meets a closed port.
            var player = PlayerFixture.Start(new StringWriter());

            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            var shown = player.Show();
            Assert.Contains("title \"サーバーエラー\"", shown);
            Assert.Contains("message \"サーバーにアクセスできません。\nしばらく時間をおいてからアクセスしてください。\"", shown);

            // Taken before the click so the click can be shown to destroy it; Unity's overloaded
            // == reports a destroyed object as null, which a plain reference check would miss.
            var title = UnityEngine.Object.FindObjectOfType<StartScreen>();
            player.Execute("click buttonYes");
            Assert.True(title == null, "the old TitleScene is gone");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<StartScreen>());
            // The yes button reloads TitleScene itself rather than moving to another scene.
            Assert.Equal("TitleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // The reloaded title's requests fail again: one popup at a time.
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            // The extra second gives further failed requests time to open more popups; exactly one
            // line ending in [popup] shows they are not stacked.
            player.Execute("wait 1");
            Assert.Single(player.Show().Split('\n'), l => l.EndsWith("[popup]"));
        }

        [Fact]
        public void TheFirstLaunchShowsTheLoginPanelAndASavedRiderTheRememberMePanel()
        {
            using var server = ServerFixture.Start();
            var player = PlayerFixture.Start(new StringWriter());

            // Same asset version and hash as the build: master data, the server's version, then the login panel.
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            // Waiting for titleBGLoading to go first means the titleBG check reads the loaded
            // image.
            Assert.True(player.WaitUntil(() => !player.Show().Contains("titleBGLoading")), "the cover goes once the title background is in");
            var shown = player.Show();
            Assert.Contains("Canvas/Title/titleBG [image", shown);
            // 1.0.1 comes from the server's release record; with no record the build's own 1.0.0
            // shows instead, as the last test checks.
            Assert.Contains("Canvas/VersionText \"Ver. 1.0.1\"", shown);

            // Signed in before with remember-me: the next launch greets the rider by nickname.
            PlayerPrefs.SetString("USER_ID", "rider1@example.com");
            PlayerPrefs.SetString("NICKNAME", "ライダー1");
            PlayerPrefs.SetInt("REMEMBER_ME", 1);
            // Relaunch returns a new player, so the variable is reassigned for the steps that
            // follow.
            player = PlayerFixture.Relaunch(player);
            Assert.True(player.WaitUntil(() => player.Show().Contains("rememberMePanel/txtNickName \"ライダー1\"")), player.Show());
            Assert.DoesNotContain("loginPanel/btnLogin", player.Show());
            player.Execute("click btnChangeAccount");
            // Changing account opens the login panel with the saved USER_ID already in the user
            // field.
            Assert.Contains("Canvas/Title/loginPanel/inputUserID [input] \"rider1@example.com\"", player.Show());

            // Without remember-me the launch offers the login button instead.
            PlayerPrefs.SetInt("REMEMBER_ME", 0);
            player = PlayerFixture.Relaunch(player);
            Assert.True(player.WaitUntil(() => player.Show().Contains("notRememberMePanel/btnLogin [button]")), player.Show());
            Assert.DoesNotContain("rememberMePanel/txtNickName", player.Show());
            player.Execute("click notRememberMePanel/btnLogin");
            Assert.Contains("Canvas/Title/loginPanel/btnLogin [button]", player.Show());
        }

        [Fact]
        public void AnotherAssetHashDownloadsTheBundlesOnceThenGoesOn()
        {
            using var server = ServerFixture.Start();
            // Only the asset hash differs from the build's, which makes the title offer to
            // download bundles into a folder named after the hash.
            server.Store.List("appVersions")[0]["assetHash"] = "local-0002";
            var player = PlayerFixture.Start(new StringWriter());

            Assert.True(player.WaitUntil(() => player.Show().Contains("updatePanel/container/btnUpdate [button]")), player.Show());
            Assert.Contains("updatePanel/container/txtContent \"新しいデータがあります。\"", player.Show());
            // The first click only moves from the notice to the size question; the second click
            // starts the download.
            player.Execute("click btnUpdate");
            Assert.Contains("updatePanel/container/txtContent \"更新データ（596.0KB）をダウンロードします。よろしいですか？\"", player.Show());
            player.Execute("click btnUpdate");
            Assert.True(player.WaitUntil(() => player.Show().Contains("txtProgress \"100%\"")), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            Assert.DoesNotContain("updatePanel/", player.Show());

            var assets = Path.Combine(Application.persistentDataPath, "Assets");
            // The 1.0.0 bundle lands under the hash folder at 4096 bytes, and each bundle in the
            // record must match its listed size at its listed path under Assets.
            Assert.Equal(4096, new FileInfo(Path.Combine(assets, "local-0002", "1.0.0.bundle")).Length);
            foreach (var bundle in server.Store.List("appVersions")[0]["AssetBundleInfos"].AsArray())
                Assert.Equal((long)bundle["size"], new FileInfo(Path.Combine(assets, (string)bundle["path"])).Length);

            // The next launch finds the hash downloaded and asks nothing.
            player = PlayerFixture.Relaunch(player);
            Assert.True(player.WaitUntil(() => player.Show().Contains("notRememberMePanel/btnLogin [button]")), player.Show());
            Assert.DoesNotContain("updatePanel/", player.Show());
        }

        [Fact]
        public void AFailedAssetDownloadAsksAgainAndARetryGoesOn()
        {
            using var server = ServerFixture.Start();
            // A live node in the server's store, so edits made after the player starts are seen by
            // its later requests.
            var release = server.Store.List("appVersions")[0].AsObject();
            release["assetHash"] = "local-0002";
            var player = PlayerFixture.Start(new StringWriter());
            Assert.True(player.WaitUntil(() => player.Show().Contains("updatePanel/container/btnUpdate [button]")), player.Show());
            player.Execute("click btnUpdate");

            // The asset server no longer has the release's bundles: the download fails and the question comes back.
            var bundles = release["AssetBundleInfos"];
            // Removed after the first click but before the second, so the size question is already
            // shown and only the download meets the missing list.
            release.Remove("AssetBundleInfos");
            player.Execute("click btnUpdate");
            Assert.True(player.WaitUntil(() => player.Show().Contains("updatePanel/container/btnUpdate [button]")), player.Show());
            // A failed download returns to the question and does not let the launch go on to the
            // login panel.
            Assert.DoesNotContain("loginPanel", player.Show());

            // Restoring the same node lets the retry and the size checks below use the original
            // bundle list.
            release["AssetBundleInfos"] = bundles;
            player.Execute("click btnUpdate");
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            var assets = Path.Combine(Application.persistentDataPath, "Assets");
            foreach (var bundle in bundles.AsArray())
                Assert.Equal((long)bundle["size"], new FileInfo(Path.Combine(assets, (string)bundle["path"])).Length);
        }

        [Fact]
        public void ANewerApplicationReleaseOffersTheStoreOrQuits()
        {
            using var server = ServerFixture.Start();
            // The server knows this build's asset version, and a later release with another one.
            var later = server.Store.List("appVersions")[0].DeepClone().AsObject();
            later["applicationVersion"] = "1.1.0";
            later["assetVersion"] = "1.1.0";
            later["content"] = "新しいバージョンがあります。";
            server.Store.List("appVersions").Add(later);
            var player = PlayerFixture.Start(new StringWriter());

            Assert.True(player.WaitUntil(() => player.Show().Contains("updatePanel/container/btnUpdate [button]")), player.Show());
            Assert.Contains("updatePanel/container/txtContent \"新しいバージョンがあります。\"", player.Show());
            // The host reports OpenURL by writing a line to the console, so output is captured
            // around the click and restored in finally even if the click throws.
            var console = Console.Out;
            var opened = new StringWriter();
            Console.SetOut(opened);
            try
            {
                player.Execute("click btnUpdate");
            }
            finally
            {
                Console.SetOut(console);
            }
            // The store link is built from the server port and the later release's version.
            Assert.Contains("OpenURL: http://127.0.0.1:" + PlayerFixture.ServerPort + "/build/VRoad_1.1.0_win.zip", opened.ToString());
            // Opening the link does not quit; only cancelling the offer ends the application.
            Assert.False(player.Quit);
            player.Execute("click btnCancel");
            Assert.True(player.Quit);
        }

        [Fact]
        public void NoReleaseRecordGoesOnWithTheBuildsOwnData()
        {
            using var server = ServerFixture.Start();
            // With an empty list the launch goes on with the build's own version, 1.0.0, and shows
            // no update panel.
            server.Store.List("appVersions").Clear();
            var player = PlayerFixture.Start(new StringWriter());

            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            Assert.Contains("Canvas/VersionText \"Ver. 1.0.0\"", player.Show());
            Assert.DoesNotContain("updatePanel/", player.Show());
        }
    }
}
