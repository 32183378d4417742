using System.IO;
using Host;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>HomeScene after Ride: the home screen and its header, through the host's scenes and the stand-in
    /// game server.</summary>
    [Collection("player")]
    public class HomeTests
    {
        [Fact]
        public void RideOpensHomeWithTheRidersHeaderBadgesAndRecords()
        {
            using var server = ServerFixture.Start();
            var player = AtHome("rider2@example.com", "password2");

            // The history loads after the profile, places and images; the records are drawn from it.
            Assert.True(player.WaitUntil(() => player.Show().Contains("homeScreen/AveRaceCount \"60.25 Km\"")), player.Show());
            var shown = player.Show();
            Assert.Equal(2, RuntimeData.history.Length);
            Assert.Contains("Canvas/homeScreen/RaceCount \"6 Km\"", shown);
            Assert.Contains("Canvas/homeScreen/TotalRaceCount \"120.5 Km\"", shown);
            Assert.Contains("Canvas/homeScreen/TotalTimeSpent \"300 Min\"", shown);
            Assert.Contains("Canvas/homeScreen/textNickname \"ライダー2\"", shown);
            // A test rider gets the free ride button.
            Assert.Contains("Canvas/homeScreen/btnFreeRideMode [button]", shown);
            Assert.Contains("templateScreen/txtNickname \"ライダー2\"", shown);
            Assert.Contains("templateScreen/pointTemplate \"300\"", shown);
            Assert.Contains("templateScreen/txtNumberMail/count \"1\"", shown);
            Assert.DoesNotContain("txtNumberFriend/", shown);
        }

        [Fact]
        public void TheHeaderCountsUnreadMailAndUnansweredInvitesAndHidesTheFreeRideButton()
        {
            using var server = ServerFixture.Start();
            var player = AtHome("rider1@example.com", "password1");

            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtNumberFriend/count \"1\"")), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtNumberMail/count \"2\"")), player.Show());
            Assert.DoesNotContain("btnFreeRideMode", player.Show());
            player.Execute("click btnBackTop");
            Assert.Equal("TopScene", SceneManager.GetActiveScene().name);
        }

        static Player AtHome(string email, string password)
        {
            var player = PlayerFixture.Start(new StringWriter());
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            player.Execute("type inputUserID " + email);
            player.Execute("type inputPassword " + password);
            player.Execute("click loginPanel/btnLogin");
            Assert.True(player.WaitUntil(() => SceneManager.GetActiveScene().name == "TopScene"), player.Show());
            player.Execute("click btnRide");
            Assert.Equal("HomeScene", SceneManager.GetActiveScene().name);
            return player;
        }
    }
}
