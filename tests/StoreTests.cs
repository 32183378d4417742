/*
 * Drives HomeScene's store through the player from a signed-in home screen, and checks both the
 * shown scene and the server's records after buys. AtStore and MissionTests.AtMissions reach the
 * store. Rows and Badge read the bicycle list, and BuyPack walks a point pack to its payment web
 * view. The list is built after the click, so tests wait on its row count before reading rows.
 * Points and purchases are checked on the live JSON the server holds as well as in the scene.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Cysharp.Threading.Tasks;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>The store of HomeScene (StoreScreen): browsing its lists and buying with points, through the host's
    /// scenes and the stand-in game server. rider1 has 1,000 points and wears bicycle 1; bicycle 2 costs 500, 3 costs
    /// 1,200.</summary>
    [Collection("player")]
    public class StoreTests
    {
        /// <summary>
        /// Path of the bicycle rows, shared by Rows, Badge and the clicks; #1, #2 and #3 on these
        /// paths address the rows of bicycles 1, 2 and 3 below.
        /// </summary>
        const string Bicycles = "bicyclePanel/list/content/BicycleItemStore(Clone)";

        [Fact]
        public void TheBicycleListMarksTheWornOneAndNewOnesAndAClickClearsTheBadge()
        {
            using var server = ServerFixture.Start();
            var player = AtStore();
            player.Execute("click m_framButton");
            // Three rows, one for each bicycle the server lists.
            Assert.True(player.WaitUntil(() => Rows(player) == 3), player.Show());
            Assert.Contains(Bicycles + "/Name \"ロードバイク1\"", player.Show());
            // The worn bicycle is selected and offers no buy; the others are new to this rider.
            Assert.True(player.Find(Bicycles + "/selected#1").GetComponent<UnityEngine.UI.Image>().enabled);
            Assert.DoesNotContain("bicyclePanel/btnBuy", player.Show());
            Assert.True(player.Find(Bicycles + "/NewBadge#2").activeSelf);

            player.Execute("click " + Bicycles + "/btnClick#2");
            // Clicking a row clears its badge at once and fills the panel with its price and a buy
            // button.
            Assert.False(Badge(player, 2));
            Assert.Contains("bicyclePanel/price \"500\"", player.Show());
            Assert.Contains("bicyclePanel/btnBuy [button]", player.Show());

            // Back to the main view; the list built again keeps the cleared badge.
            player.Execute("click bicyclePanel/btnBack");
            Assert.True(player.WaitUntil(() => player.Show().Contains("mainStore/m_framButton [button]")), player.Show());
            // Bicycle 3 is still new, so the category keeps its badge.
            Assert.True(player.Find("mainStore/m_framButton/NewBadge").activeSelf);
            player.Execute("click m_framButton");
            Assert.True(player.WaitUntil(() => Rows(player) == 3), player.Show());
            // After the rebuild, bicycle 2's badge stays off and bicycle 3's stays on, so the
            // cleared state outlives the list objects.
            Assert.False(Badge(player, 2));
            Assert.True(Badge(player, 3));
        }

        [Fact]
        public void AnOfferOutsideItsDatesIsNotListed()
        {
            using var server = ServerFixture.Start();
            // An endDate that has already passed hides bicycle 3, leaving two rows.
            server.Store.List("bicycles").OfType<JsonObject>().Single(b => (int)b["id"] == 3)["endDate"] = "2024-02-01 00:00:00";
            var player = AtStore();
            player.Execute("click m_framButton");
            Assert.True(player.WaitUntil(() => Rows(player) == 2), player.Show());
            Assert.DoesNotContain("ロードバイク3", player.Show());
        }

        [Fact]
        public void BuyingWithPointsTakesThemOwnsTheBicycleAndLeavesTooDearOnesDisabled()
        {
            using var server = ServerFixture.Start();
            var player = AtStore();
            player.Execute("click m_framButton");
            Assert.True(player.WaitUntil(() => Rows(player) == 3), player.Show());
            player.Execute("click " + Bicycles + "/btnClick#2");
            player.Execute("click bicyclePanel/btnBuy");
            Assert.Contains("PopupYesNo(Clone)/message \"この商品を購入することを確定しますか？\"", player.Show());
            player.Execute("click buttonYes");

            // 1,000 points minus 500 leaves 500, shown in both the bicycle panel and the template
            // header.
            Assert.True(player.WaitUntil(() => player.Show().Contains("bicyclePanel/point \"ポイント: 500\"")), player.Show());
            Assert.Contains("templateScreen/point \"500\"", player.Show());
            Assert.DoesNotContain("bicyclePanel/btnBuy", player.Show());
            // The garage now lists bicycle 2 after the worn bicycle 1.
            Assert.Equal(new[] { 1, 2 }, RuntimeData.user.info.garage.bicycleId);
            // The first rider record must hold 500, so the points were taken on the server as well
            // as in the scene.
            var rider = server.Store.List("riders").OfType<JsonObject>().First();
            Assert.Equal(500, (int)rider["point"]);

            // 1,200 is more than the 500 left: the button is disabled, and the server refuses such a buy too.
            player.Execute("click " + Bicycles + "/btnClick#3");
            Assert.Contains("bicyclePanel/btnBuy [button disabled]", player.Show());
            // Called directly, past the disabled button, to show the server checks points itself;
            // the returned UniTask is polled through Status instead of awaited.
            var refused = Networking.Api.Customize.BuyBicycle(new PutBuyBicycleRequest.PutObject { Id = 3 });
            Assert.True(player.WaitUntil(() => refused.Status.IsCompleted()));
            // The result pairs a success flag with the server's message, and the rider's points
            // stay at 500.
            Assert.Equal(System.Tuple.Create(false, "ポイントが不足しています。"), refused.GetAwaiter().GetResult());
            Assert.Equal(500, (int)rider["point"]);
        }

        [Fact]
        public void BuyingASpecialItemAddsToItsCount()
        {
            using var server = ServerFixture.Start();
            var player = AtStore();
            player.Execute("click m_itemButton");
            const string Items = "itemPanel/list/content/SpecialItemStore(Clone)";
            // The item starts at x2; one buy raises it to x3 and takes 100 points, 1,000 down to
            // 900.
            Assert.True(player.WaitUntil(() => player.Show().Contains(Items + "/Amount \"x2\"")), player.Show());
            player.Execute("click " + Items + "/btnClick#1");
            player.Execute("click itemPanel/btnBuy");
            player.Execute("click buttonYes");
            Assert.True(player.WaitUntil(() => player.Show().Contains(Items + "/Amount \"x3\"")), player.Show());
            Assert.Contains("itemPanel/point \"ポイント: 900\"", player.Show());
        }

        [Fact]
        public void APointPackOpensItsPaymentPageWhichClosesUnpaidOrCreditsOnceATestCompletesIt()
        {
            using var server = ServerFixture.Start();
            var player = AtStore();
            player.Execute("click m_pointStoreButton");
            var page = BuyPack(player);
            // The payment address carries the user's access token and the order code after &code=,
            // which the second purchase reads back.
            Assert.StartsWith(Networking.Api.Config.Domain + "api/transaction/payment?access_token=" + RuntimeData.user.AccessToken + "&code=", page.Url);

            // Billing is not rebuilt: the page stays as it is; closing it ends the purchase with nothing credited.
            player.Execute("click btnClosePaymentWebView");
            Assert.DoesNotContain("btnClosePaymentWebView", player.Show());
            // Closing the unpaid page leaves the points at 1,000.
            Assert.Contains("pointPanel/point \"ポイント: 1,000\"", player.Show());

            // Only a test completes a payment: the server credits the order, and the page reaches the success address.
            page = BuyPack(player);
            // Skipping the six characters of "&code=" leaves the order code, which CompletePayment
            // must accept to credit the order in the store.
            Assert.True(GameServer.Endpoints.CompletePayment(server.Store, page.Url.Substring(page.Url.IndexOf("&code=") + 6)));
            // Loading the success address closes the payment view and reports the pack: 1,000 plus
            // 550 gives 1,550.
            page.LoadUrl(Networking.Api.Config.Domain + "api/transaction/success?access_token=" + RuntimeData.user.AccessToken);
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            Assert.Contains("PopupOnlyOK(Clone)/message \"決済に成功しました。\n[550]ポイントを購入しました。\"", player.Show());
            Assert.Contains("pointPanel/point \"ポイント: 1,550\"", player.Show());
            Assert.DoesNotContain("btnClosePaymentWebView", player.Show());
        }

        [Fact]
        public void TheHelmetListOffersEveryHelmet()
        {
            using var server = ServerFixture.Start();
            var player = AtStore();
            player.Execute("click m_helmetButton");
            // Waiting for helmet_03's thumbnail shows the list goes on past its first entries.
            Assert.True(player.WaitUntil(() => player.Show().Contains("HelmetItemStore(Clone)/thumb [image store/helmet/helmet_03]")), player.Show());
        }

        [Fact]
        public void TheStoreOpenedFromMissionsListsTheBicycles()
        {
            using var server = ServerFixture.Start();
            var player = MissionTests.AtMissions();
            player.Execute("click bottom/btnStore");
            // Waiting for the fade blocker to go as well means the next click lands on the shown
            // store and not behind the blocker.
            Assert.True(player.WaitUntil(() => player.Show().Contains("mainStore/m_framButton [button]") && !FadeController.Instance.Blocker.activeSelf), player.Show());
            player.Execute("click m_framButton");
            Assert.True(player.WaitUntil(() => Rows(player) == 3), player.Show());
        }

        /// <summary>Opens the payment page of the 550-point pack; the web view holds its address once it has loaded.</summary>
        static Vuplex.WebView.IWebView BuyPack(Player player)
        {
            // Row 2 of the point packs is the 550-point pack, priced 600 yen as the next check
            // confirms.
            player.Execute("click PointStoreItem(Clone)/btnClick#2");
            Assert.Contains("pointPanel/price \"600円\"", player.Show());
            player.Execute("click pointPanel/btnBuy");
            player.Execute("click buttonYes");
            // The close button shows only once the payment view is up, so the web view found after
            // it belongs to the payment page.
            Assert.True(player.WaitUntil(() => player.Show().Contains("btnClosePaymentWebView [button]")), player.Show());
            return UnityEngine.Object.FindObjectOfType<Vuplex.WebView.CanvasWebViewPrefab>().WebView;
        }

        /// <summary>
        /// Signs rider1 in, opens the store from home and returns once the main store view is shown
        /// and the fade blocker has gone.
        /// </summary>
        static Player AtStore()
        {
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click bottom/btnStore");
            Assert.True(player.WaitUntil(() => player.Show().Contains("mainStore/m_framButton [button]") && !FadeController.Instance.Blocker.activeSelf), player.Show());
            return player;
        }

        /// <summary>
        /// Counts shown lines holding a bicycle row's button; a list still being built gives a
        /// smaller number, which is why callers wait on it.
        /// </summary>
        static int Rows(Player player) => player.Show().Split('\n').Count(l => l.Contains(Bicycles + "/btnClick [button]"));

        /// <summary>
        /// Finds the row's thumb, goes up to its parent row and reads whether that row's NewBadge
        /// child is active.
        /// </summary>
        static bool Badge(Player player, int row) => player.Find(Bicycles + "/thumb#" + row).transform.parent.Find("NewBadge").gameObject.activeSelf;
    }
}
