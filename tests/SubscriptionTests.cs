using System.Linq;
using System.Text.Json.Nodes;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>The subscription of HomeScene (IAPManager, GMOPaymentController on the desktop): the training list's gate, the
    /// option screen's gift code and cancel, through the host's scenes and the stand-in game server, which answers unpaid
    /// unless the test's own call says otherwise. rider1 has no subscription.</summary>
    [Collection("player")]
    public class SubscriptionTests
    {
        [Fact]
        public void ATrainingCourseOffersTheSubscriptionWhosePageEndsUnpaidUnlessATestPaysIt()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            // The list takes as many as home's course count (InitData), which arrives after home's first frames. After a
            // moment at home the list's answer comes before the next frame, yet the screen starts first (its rows' callback).
            Assert.True(player.WaitUntil(() => RuntimeData.courseCount > 0));
            player.Execute("wait 0.5");
            player.Execute("click homeScreen/btnTraining");
            Assert.True(player.WaitUntil(() => player.Show().Contains("ItemListCourse(Clone)/text \"峠ヒルクライムトレーニング\"")), player.Show());

            // Billing is not rebuilt: closing the card page ends the purchase.
            var page = CardPage(player);
            Assert.StartsWith(Networking.Api.Config.Domain + "api/subscription/payment?code=", page.Url);
            player.Execute("click btnClosePaymentWebView");
            Assert.DoesNotContain("btnClosePaymentWebView", player.Show());
            Assert.DoesNotContain("[popup]", player.Show());

            // A page that reaches the completion address while the server's check answers no member.
            page = CardPage(player);
            page.LoadUrl(Networking.Api.Config.Domain + "member/complete/");
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            Assert.Contains("PopupOnlyOK(Clone)/message \"入力したクレジットカードは正しくありません。ご確認ください。\"", player.Show());
            player.Execute("click buttonYes");
            Assert.False(RuntimeData.isPremium);

            // Only the test's own call pays the code: register subscribes the rider, and api/profile brings premium.
            page = CardPage(player);
            Assert.True(GameServer.Endpoints.PaySubscription(server.Store, page.Url.Substring(page.Url.IndexOf("code=") + 5)));
            page.LoadUrl(Networking.Api.Config.Domain + "member/complete/");
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            Assert.Contains("PopupOnlyOK(Clone)/message \"お支払いが完了しました。\"", player.Show());
            Assert.True(RuntimeData.isPremium);
            Assert.Equal(SubscriptionStatus.Active, RuntimeData.user.info.subscription.status);
        }

        [Fact]
        public void AfterTrainingAndBackOneClickOnTheShareRideHiderOffersTheSubscriptionOnce()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click homeScreen/btnTraining");
            player.Execute("click trainingScreen/btnBack");
            player.Execute("click btnShareRideHider");
            Assert.Single(player.Show().Split('\n'), l => l.EndsWith("PopupYesNo(Clone) [popup]"));
        }

        [Fact]
        public void AGiftCodeIsRefusedUntilATestAddsIt()
        {
            using var server = ServerFixture.Start();
            var player = AtOptions();
            player.Execute("click btnGiftCode");
            player.Execute("click btnConfirmGiftCode");
            Assert.DoesNotContain("[popup]", player.Show());

            player.Execute("type giftCodeInputField GIFT-2024");
            player.Execute("click btnConfirmGiftCode");
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            Assert.Contains("PopupOnlyOK(Clone)/message \"入力されたコードが正しくありません。\"", player.Show());
            player.Execute("click buttonYes");

            GameServer.Endpoints.AddGiftCode(server.Store, "GIFT-2024");
            player.Execute("click btnConfirmGiftCode");
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            Assert.Contains("PopupOnlyOK(Clone)/message \"招待コード入力に成功しました。\"", player.Show());
            Assert.DoesNotContain("giftcodePanel", player.Show());
            Assert.True(RuntimeData.isPremium);
            Assert.Contains("optionScreen/btnGiftCode [button disabled]", player.Show());
        }

        [Fact]
        public void CancelEndsASubscriptionATestGave()
        {
            using var server = ServerFixture.Start();
            GameServer.Endpoints.Subscribe(Rider(server), server.Store.List("plans")[0].AsObject());
            var player = AtOptions();
            Assert.True(RuntimeData.isPremium);
            player.Execute("click btnCancelSubsciption");
            Assert.Contains("PopupYesNo(Clone)/message \"サブスクリプションを解約します。よろしいでしょうか。\"", player.Show());
            player.Execute("click buttonYes");
            Assert.True(player.WaitUntil(() => !RuntimeData.isPremium), player.Show());
            Assert.Null(Rider(server)["subscription"]);
        }

        /// <summary>Picks the training course (not free), says yes to the offer and waits for the card page.</summary>
        static Vuplex.WebView.IWebView CardPage(Player player)
        {
            player.Execute("click ItemListCourse(Clone)");
            Assert.Contains("PopupYesNo(Clone)/title \"課金　¥ 1,000円/月（サブスク）\"", player.Show());
            player.Execute("click buttonYes");
            Assert.True(player.WaitUntil(() => player.Show().Contains("btnClosePaymentWebView [button]")), player.Show());
            return UnityEngine.Object.FindObjectOfType<Vuplex.WebView.CanvasWebViewPrefab>().WebView;
        }

        static Player AtOptions()
        {
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnSettingGroup/btnSetting");
            return player;
        }

        static JsonObject Rider(GameServer.Server server) => server.Store.List("riders").OfType<JsonObject>().First(r => (int)r["userId"] == 1);
    }
}
