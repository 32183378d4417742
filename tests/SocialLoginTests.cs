using System.IO;
using Host;
using Vuplex.WebView;
using Xunit;

namespace Tests
{
    /// <summary>Social sign-in on the title: its pages in the web view, which only a test completes.</summary>
    [Collection("player")]
    public class SocialLoginTests
    {
        [Fact]
        public void ASignInPageClosesBackToTheLoginOrReachesTheTopSceneWhenATestCompletesIt()
        {
            using var server = ServerFixture.Start();
            var player = PlayerFixture.Start(new StringWriter());
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            var page = UnityEngine.Object.FindObjectOfType<CanvasWebViewPrefab>(true).WebView;
            var domain = Networking.Api.Config.Domain;

            // The pages are never served: each stays until it is closed.
            foreach (var (button, path) in new[] { ("Twitter", "api/twitter"), ("Facebook", "api/facebook") })
            {
                player.Execute("click " + button);
                Assert.True(player.WaitUntil(() => page.Url == domain + path), page.Url);
                player.Execute("wait 1");
                Assert.Contains("WebviewObj/btnCloseWebView [button]", player.Show());
                player.Execute("click btnCloseWebView");
                Assert.DoesNotContain("WebviewObj", player.Show());
                Assert.Contains("Canvas/Title/loginPanel/btnLogin [button]", player.Show());
            }

            // After Twitter, Google reads a Google address: the tokens, then the register flag.
            player.Execute("click Google");
            Assert.True(player.WaitUntil(() => page.Url == domain + "api/google"), page.Url);
            player.Execute("wait 1");
            var token = server.Store.IssueToken(server.Store.Rider(2));
            page.LoadUrl(domain + "api/health?token=" + token + "&refreshToken=refresh2&register=false");
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Top/playerName \"ライダー2\"")), player.Show());
            Assert.Equal("rider2@example.com", RuntimeData.OauthMail);
            Assert.Equal("refresh2", RuntimeData.user.RefreshToken);
        }
    }
}
