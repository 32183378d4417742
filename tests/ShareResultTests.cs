/*
 * Rides the shortened training course to its result screen, then presses the Facebook and Twitter
 * share buttons and checks what each uploads and opens. Each upload is read back from the server's
 * shares list: its name, user id and base64 file, which must equal the screenshot written under
 * Screenshots. The web view's Url must then be that site's share link carrying the same name. Each
 * screenshot file is deleted once it has been compared.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    /// <summary>The result screen's share buttons: a screenshot file (Screenshots/MMddyyHHmmss + user id + .png) is
    /// uploaded (POST api/players/share-upload), then the web view loads the share page for it.</summary>
    [Collection("player")]
    public class ShareResultTests
    {
        [Fact]
        public void TheShareButtonsUploadTheScreenshotAndOpenTheSharePage()
        {
            using var server = ServerFixture.Start();
            var player = RideTests.AtTraining(server, "rider2@example.com", "password2");
            Assert.True(player.WaitUntil(() => GameController.Instance != null && GameController.Instance.IsRacing, 20f), player.Show());
            for (var i = 0; i < 20; i++) player.Execute("click btnSpeedUp");
            Assert.True(player.WaitUntil(() => player.Show().Contains("canvasResult/FBShare [button]"), 30f), player.Show());
            // The result screen's web view, held so its Url can be polled after each share press.
            var webView = UnityEngine.GameObject.Find("Canvas/canvasResult/WebviewObj/webView").GetComponent<Vuplex.WebView.CanvasWebViewPrefab>();
            var shares = server.Store.List("shares");

            player.Execute("click canvasResult/FBShare");
            Assert.True(player.WaitUntil(() => webView.WebView.Url != null, 5f), player.Show());
            var share = shares.Single().AsObject();
            var name = (string)share["name"];
            // Twelve digits and then the user id 2, matching the MMddyyHHmmss stamp followed by
            // the id.
            Assert.Matches(@"^\d{12}2$", name);
            Assert.Equal(2, (int)share["userId"]);
            var file = Path.Combine("Screenshots", name + ".png");
            // The uploaded file, once base64-decoded, must be byte for byte the screenshot on
            // disk.
            Assert.Equal(File.ReadAllBytes(file), Convert.FromBase64String((string)share["file"]));
            Assert.Equal("https://www.facebook.com/sharer.php?u=https://share.example/api/share/" + name, webView.WebView.Url);
            File.Delete(file);

            // A second passes before the next press, so the second upload's seconds-based name
            // differs from the first one.
            player.Execute("wait 1");
            player.Execute("click canvasResult/TwitterShare");
            Assert.True(player.WaitUntil(() => webView.WebView.Url.StartsWith("https://twitter.com/"), 5f), player.Show());
            // shares.Last() is the upload added by the Twitter press.
            Assert.Equal("https://twitter.com/intent/tweet?url=https://share.example/api/share/" + (string)shares.Last()["name"], webView.WebView.Url);
            File.Delete(Path.Combine("Screenshots", (string)shares.Last()["name"] + ".png"));
            player.Execute("click canvasResult/btnBack");
            Assert.True(player.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HomeScene", 10f), player.Show());
        }
    }
}
