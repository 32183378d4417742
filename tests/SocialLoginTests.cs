/*
 * Drives the title's social sign-in buttons through the player and the web view they open, then
 * loads by hand the addresses the game treats as a finished sign-in. One test walks three
 * providers in order, with one server and one player. Each step starts from the scene the previous
 * one left.
 */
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
            // The server is disposed when the test ends, and until then it issues the tokens the
            // later steps load into the page.
            using var server = ServerFixture.Start();
            var player = PlayerFixture.Start(new StringWriter());
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            // Found with includeInactive set to true, so the prefab's web view is reached even
            // while its panel is hidden; the Twitter and Facebook steps share this reference.
            var page = UnityEngine.Object.FindObjectOfType<CanvasWebViewPrefab>(true).WebView;
            var domain = Networking.Api.Config.Domain;

            // The pages are never served: one stays until it is closed.
            player.Execute("click Twitter");
            // Waiting for the provider address shows the button has started loading the web view
            // before the close button is looked for.
            Assert.True(player.WaitUntil(() => page.Url == domain + "api/twitter"), page.Url);
            // The one-second wait lets the web view panel show its close button before the scene
            // is read.
            player.Execute("wait 1");
            Assert.Contains("WebviewObj/btnCloseWebView [button]", player.Show());
            player.Execute("click btnCloseWebView");
            Assert.DoesNotContain("WebviewObj", player.Show());
            Assert.Contains("Canvas/Title/loginPanel/btnLogin [button]", player.Show());

            // After Twitter, Facebook reads a Facebook address: with the register flag, sign-up from the password step.
            player.Execute("click Facebook");
            Assert.True(player.WaitUntil(() => page.Url == domain + "api/facebook"), page.Url);
            player.Execute("wait 1");
            // The token carries only userId 0 and an email, and that email is what the game must
            // read back into RuntimeData.OauthMail.
            var newcomer = server.Store.IssueToken(new System.Text.Json.Nodes.JsonObject { ["userId"] = 0, ["email"] = "new@example.com" });
            // Loading the health address with token, refreshToken and register in its query
            // completes the page; register=true leads to the registration password step.
            page.LoadUrl(domain + "api/health?token=" + newcomer + "&refreshToken=refresh0&register=true");
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Register/newAccount1/inputPassword")), player.Show());
            Assert.Equal("new@example.com", RuntimeData.OauthMail);
            player.Execute("wait 1");
            // Going back from registration lands on the not-remember-me panel, so its login button
            // is pressed to reach the provider buttons again.
            player.Execute("click btnBack");
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/notRememberMePanel/btnLogin [button]")), player.Show());
            player.Execute("click notRememberMePanel/btnLogin");
            // Looked up again after the scene change, so the wait below watches the page the
            // Google button actually drives.
            page = UnityEngine.Object.FindObjectOfType<CanvasWebViewPrefab>(true).WebView;

            // Without the flag, the tokens sign the rider in.
            player.Execute("click Google");
            Assert.True(player.WaitUntil(() => page.Url == domain + "api/google"), page.Url);
            player.Execute("wait 1");
            // The token is built from rider 2's stored record, so sign-in shows that rider's
            // nickname on the top scene.
            var token = server.Store.IssueToken(server.Store.Rider(2));
            page.LoadUrl(domain + "api/health?token=" + token + "&refreshToken=refresh2&register=false");
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Top/playerName \"ライダー2\"")), player.Show());
            Assert.Equal("rider2@example.com", RuntimeData.OauthMail);
            // The refresh token from the query is kept on the signed-in user, as well as the
            // email.
            Assert.Equal("refresh2", RuntimeData.user.RefreshToken);
        }
    }
}
