/*
 * Opens the garage from home as rider1 or rider2 and checks two things: only owned bicycles and
 * items are listed, and closing writes the chosen bicycle and frame colour back. Each save is
 * checked in the server store's riders record and, for the bicycle, also in RuntimeData.user.
 * AtGarage waits for the fade blocker to clear before returning, the same way the second visit in
 * the save test waits for it.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>The garage of HomeScene (GarageScreen): the owned gear, its choice saved on closing, through the host's
    /// scenes and the stand-in game server. rider2 owns bicycles 1 and 2, wears 2 with the frame colour "0.1".</summary>
    [Collection("player")]
    public class GarageTests
    {
        /// <summary>
        /// Path prefix of a bicycle row in the list; several rows share it, so the tests match on
        /// its Name child.
        /// </summary>
        const string Bicycles = "garageScreen/bicyclePanel/list/content/BicycleItemStore(Clone)";

        [Fact]
        public void ClosingSavesTheChosenBicycleAndKeepsTheSavedColourUntilTheBarMoves()
        {
            using var server = ServerFixture.Start();
            var player = AtGarage("rider2@example.com", "password2");
            player.Execute("click m_framButton");
            Assert.True(player.WaitUntil(() => player.Show().Contains(Bicycles + "/Name \"ロードバイク2\"")), player.Show());
            Assert.Contains(Bicycles + "/Name \"ロードバイク1\"", player.Show());
            player.Execute("click " + Bicycles + "/btnClick#1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("garageScreen/description \"ロードバイク1\n<size= 25>標準の自転車</size>\"")), player.Show());

            player.Execute("click garageScreen/btnClose");
            // Both the server's riders record and RuntimeData.user must show bicycle 1 before the
            // colour is checked.
            Assert.True(player.WaitUntil(() => (int)Rider(server, 2)["bicycleId"] == 1 && RuntimeData.user.info.garage.useBicycleId == 1), player.Show());
            // The colour bar was never moved, so the saved "0.1" is written back unchanged.
            Assert.Equal("0.1", (string)Rider(server, 2)["bicycleFrameColor"]);
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/homeScreen/")), player.Show());

            // Opened again on the bicycle panel it was closed on, moving the colour bar chooses a colour, which the
            // next close saves.
            Assert.True(player.WaitUntil(() => !FadeController.Instance.Blocker.activeSelf), player.Show());
            player.Execute("click bottom/btnGarage");
            Assert.True(player.WaitUntil(() => player.Show().Contains(Bicycles + "/Name \"ロードバイク2\"")), player.Show());
            // The slider's value is set directly rather than dragged; the close below is expected
            // to store it as the string "0.7".
            player.Find("colorBar/slider").GetComponent<UnityEngine.UI.Slider>().value = 0.7f;
            player.Execute("click garageScreen/btnClose");
            Assert.True(player.WaitUntil(() => (string)Rider(server, 2)["bicycleFrameColor"] == "0.7"), player.Show());
        }

        [Fact]
        public void OnlyOwnedGearIsListed()
        {
            using var server = ServerFixture.Start();
            var player = AtGarage("rider1@example.com", "password1");
            player.Execute("click m_framButton");
            Assert.True(player.WaitUntil(() => player.Show().Contains(Bicycles + "/Name \"ロードバイク1\"")), player.Show());
            Assert.DoesNotContain("ロードバイク2", player.Show());
            player.Execute("click bicyclePanel/btnBack");
            player.Execute("click m_itemButton");
            Assert.True(player.WaitUntil(() => player.Show().Contains("garageScreen/itemPanel/list/content/SpecialItemStore(Clone)/Amount \"x2\"")), player.Show());
            // Exactly one item row is listed, the one whose amount reads x2.
            Assert.Single(player.Show().Split('\n'), l => l.Contains("SpecialItemStore(Clone)/Name"));
        }

        /// <summary>
        /// Single throws unless exactly one riders record has the given userId.
        /// </summary>
        static JsonObject Rider(GameServer.Server server, int id) =>
            server.Store.List("riders").OfType<JsonObject>().Single(r => (int)r["userId"] == id);

        static Player AtGarage(string email, string password)
        {
            var player = HomeTests.AtHome(email, password);
            player.Execute("click bottom/btnGarage");
            // The fade from home ends before a rider's next click.
            Assert.True(player.WaitUntil(() => player.Show().Contains("mainGarage/m_framButton [button]") && !FadeController.Instance.Blocker.activeSelf), player.Show());
            return player;
        }
    }
}
