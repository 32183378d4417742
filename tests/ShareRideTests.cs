using Xunit;

namespace Tests
{
    /// <summary>The share-ride list (MapFreeRideScreen, mode 1) through the home screen's free ride button.</summary>
    [Collection("player")]
    public class ShareRideTests
    {
        [Fact]
        public void TheHostSeesItsRidesFirstWithTheBookedRidersAndCanEditButNotBook()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider2@example.com", "password2");
            player.Execute("click btnFreeRideMode");

            Assert.True(player.WaitUntil(() => player.Show().Contains("freerideScreen/txtPlayerCount \"参加予約者一覧 (1/")), player.Show());
            var shown = player.Show();
            Assert.Contains("srScroll/content/ItemListCourse(Clone)/text \"週末の峠ライド\"", shown);
            Assert.Contains("srScroll/content/ItemListCourse(Clone)/text \"湖畔シェアライド\"", shown);
            Assert.Contains("freerideScreen/textHostName \"ライダー2\"", shown);
            Assert.Contains("ItemListPlayer(Clone)/Nickname \"ライダー2 (ホスト)\"", shown);
            Assert.Contains("freerideScreen/btnEditSR [button]", shown);
            Assert.Contains("freerideScreen/btnRegisterSR [button disabled]", shown);
        }

        [Fact]
        public void ARiderBooksTheFocusedRideAndCancelsAfterConfirming()
        {
            using var server = ServerFixture.Start();
            server.Store.Rider(1)["isTest"] = 1;
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnFreeRideMode");
            Assert.True(player.WaitUntil(() => player.Show().Contains("freerideScreen/txtPlayerCount \"参加予約者一覧 (1/")), player.Show());

            player.Execute("click btnRegisterSR");
            Assert.True(player.WaitUntil(() => player.Show().Contains("ItemListPlayer(Clone)/Nickname \"ライダー1\"")), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("txtBtnRegisterSR \"予約取り消し\"")), player.Show());
            Assert.Contains("templateScreen/txtRegistedCount \"1\"", player.Show());

            player.Execute("click btnRegisterSR");
            player.Execute("click PopupYesNo(Clone)/buttonYes");
            Assert.True(player.WaitUntil(() => !player.Show().Contains("ItemListPlayer(Clone)/Nickname \"ライダー1\"")), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("txtBtnRegisterSR \"予約\"")), player.Show());
            Assert.Contains("templateScreen/txtRegistedCount \"0\"", player.Show());
        }
    }
}
