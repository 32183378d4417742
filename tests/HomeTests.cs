using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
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
            // Store items and owned gear the rider has not looked at yet (the worn ones count as seen).
            Assert.True(player.Find("homeScreen/newStoreItemBadge").activeSelf);
            Assert.True(player.Find("homeScreen/newGarageItemBadge").activeSelf);
            // A test rider gets the free ride button.
            Assert.Contains("Canvas/homeScreen/btnFreeRideMode [button]", shown);
            Assert.Contains("templateScreen/txtNickname \"ライダー2\"", shown);
            Assert.Contains("templateScreen/pointTemplate \"300\"", shown);
            Assert.Contains("templateScreen/txtNumberMail/count \"1\"", shown);
            Assert.DoesNotContain("txtNumberFriend/", shown);
        }

        [Fact]
        public void UnderACommaDecimalLocaleHomeShowsTheRiderInItsFrameColour()
        {
            using var server = ServerFixture.Start();
            // A device whose locale writes decimals with a comma; rider1's stored hue is "0.55".
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                AtHome("rider1@example.com", "password1");
                var model = UnityEngine.GameObject.Find("parentModel").GetComponentInChildren<CustomPlayer>();
                Assert.Equal(UnityEngine.Color.HSVToRGB(0.55f, 1, 1), model.GetBikeColor());
                Assert.Equal(UnityEngine.Vector3.one * .6f, model.transform.localScale);
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void TheHeaderShowsTheRiderAndItsButtonsOpenTheirScreensOrGoBackToTop()
        {
            using var server = ServerFixture.Start();
            // 98 more unanswered invites for rider 1: 99 in all, which the badges cap.
            var invites = server.Store.List("friendRequests");
            for (var i = 0; i < 98; i++)
                invites.Add(JsonNode.Parse("{\"id\":" + (100 + i) + ",\"userId\":2,\"receivedId\":1,\"status\":0,\"mailId\":3,\"createdDate\":\"2024-06-02T03:30:00Z\"}"));
            var player = AtHome("rider1@example.com", "password1");

            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtNumberFriend/count \"+99\"")), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtNumberMail/count \"2\"")), player.Show());
            var shown = player.Show();
            Assert.Contains("templateScreen/txtNickname \"ライダー1\"", shown);
            Assert.Contains("templateScreen/point \"1,000\"", shown);
            Assert.Contains("templateScreen/txtLevel \"1\"", shown);
            Assert.DoesNotContain("btnFreeRideMode", shown);

            player.Execute("click btnMailGroup/btnMail");
            Assert.True(player.Find("Canvas/mailScreen").activeSelf);
            player.Execute("click btnSettingGroup/btnSetting");
            Assert.True(player.Find("Canvas/optionScreen").activeSelf);
            // With no share-ride panel open, back-to-home loads home afresh.
            var home = player.Find("Canvas/homeScreen");
            player.Execute("click btnBackToHome");
            Assert.True(home == null, "home is loaded again");
            Assert.Equal("HomeScene", SceneManager.GetActiveScene().name);
            player.Execute("click btnBackTop");
            Assert.Equal("TopScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheBottomBarSwitchesTheFullScreenAndBackHome()
        {
            using var server = ServerFixture.Start();
            var player = AtHome("rider1@example.com", "password1");
            var home = player.Find("Canvas/homeScreen");

            player.Execute("click bottom/btnGarage");
            Assert.True(player.WaitUntil(() => !home.activeSelf && FadeController.Instance.Blocker.activeSelf == false), player.Show());
            Assert.True(player.Find("Canvas/garageScreen").activeSelf);
            Assert.True(player.Find("Canvas/bottomHome/Blur").activeSelf);

            player.Execute("click bottom/btnStore");
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/storeScreen/") && !player.Show().Contains("Canvas/garageScreen/")), player.Show());

            player.Execute("click bottom/btnHome");
            Assert.True(player.WaitUntil(() => home.activeSelf && !player.Show().Contains("Canvas/storeScreen/") && !FadeController.Instance.Blocker.activeSelf), player.Show());
        }

        [Fact]
        public void TheMenuOpensEachOfItsScreens()
        {
            using var server = ServerFixture.Start();
            var player = AtHome("rider1@example.com", "password1");

            foreach (var (button, screen) in new[]
            {
                ("btnSettingDevice", "connectDevicePopup"), ("btnSetting", "optionScreen"), ("btnChangePassword", "changePasswordScreen"),
                ("btnProfile", "profileScreen"), ("btnMission", "missionScreen"), ("btnFriend", "friendScreen"), ("btnMail", "mailScreen"),
            })
            {
                player.Execute("click btnMenu");
                player.Execute("click menu/" + button);
                Assert.True(player.Find("Canvas/" + screen).activeSelf, button);
                Assert.False(player.Show().Contains("Canvas/Menu/menu/"), "the menu closes");
            }
        }

        /// <summary>Signs the rider in on the title and rides to HomeScene.</summary>
        internal static Player AtHome(string email, string password)
        {
            var player = AtTop(email, password);
            player.Execute("click btnRide");
            Assert.Equal("HomeScene", SceneManager.GetActiveScene().name);
            // Likewise home's buttons listen from the Starts of its first frame, in which the header shows the rider.
            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtNickname \"")), player.Show());
            return player;
        }

        /// <summary>Signs the rider in on the title: the top screen.</summary>
        internal static Player AtTop(string email, string password) => SignIn(PlayerFixture.Start(new StringWriter()), email, password);

        /// <summary>Signs the rider in on the title of a started player: the top screen.</summary>
        internal static Player SignIn(Player player, string email, string password)
        {
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            player.Execute("type inputUserID " + email);
            player.Execute("type inputPassword " + password);
            player.Execute("click loginPanel/btnLogin");
            // The top screen shows the rider from its Start on, which is where Ride and Watch start listening.
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Top/playerName \"")), player.Show());
            return player;
        }
    }
}
