using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    /// <summary>The ranking screen, the rank level and its rewards, through the host's scenes and the stand-in
    /// game server.</summary>
    [Collection("player")]
    public class RankTests
    {
        [Fact]
        public void TheRankingListsTheRidersPaddedToFiftyWithTheRidersOwnRowAndARowOpensTheRider()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");

            player.Execute("click Menu/btnMenu");
            player.Execute("click btnRanking");
            Assert.True(player.WaitUntil(() => player.Show().Contains("myRankInfo/txtRank \"2\"")), player.Show());
            var shown = player.Show();
            Assert.Equal(50, player.Find("rankingScreen/mainPanel/list/content").transform.childCount);
            // Rider 2 has 150 rank points, rider 1 none; the rest are blank rows.
            Assert.Contains("content/RankingItem(Clone)/txtName \"ライダー2\"", shown);
            Assert.Contains("content/RankingItem(Clone)/txtScore \"150\"", shown);
            Assert.Contains("myRankInfo/txtName \"ライダー1\"", shown);
            Assert.Contains("myRankInfo/txtScore \"0\"", shown);
            // The avatar of a row without an icon address is the icon list's entry of its iconId.
            Assert.Contains("content/RankingItem(Clone)/imgAvatar [image UserIcon/icon_03]", shown);
            Assert.Equal(48, shown.Split('\n').Count(l => l.Contains("RankingItem(Clone)/txtName \"該当者なし\"")));

            player.Execute("click RankingItem(Clone)#1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("playerInfo/textName \"ライダー2\"")), player.Show());
            Assert.DoesNotContain("rankingScreen/mainPanel", player.Show());
            Assert.Contains("playerInfo/textWeight \"52kg\"", player.Show());
            player.Execute("click playerInfo/btnBack");
            Assert.True(player.Find("rankingScreen/mainPanel").activeSelf);
        }

        [Fact]
        public void AMetConditionIsClaimedOnceAndTheHeaderLevelFollowsThePoints()
        {
            using var server = ServerFixture.Start();
            // 250 km ridden: the 200 km condition (100 points) is met, the power and speed ones are not.
            var rider = server.Store.List("riders").OfType<JsonObject>().Single(r => (int)r["userId"] == 1);
            rider["totalDistance"] = 250000;
            var player = HomeTests.AtHome("rider1@example.com", "password1");

            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtLevel \"2\"")), player.Show());
            Assert.Equal(100, (int)rider["pointRank"]);
            Assert.Equal(1100, (int)rider["point"]);
            var records = server.Store.List("rankConditionRecords").OfType<JsonObject>().Where(r => (int)r["userId"] == 1).ToList();
            Assert.Equal(1, records.Single(r => (int)r["rankingPointConditionId"] == 3)["status"].GetValue<int>());
            Assert.All(records.Where(r => (int)r["rankingPointConditionId"] != 3), r => Assert.Equal(0, (int)r["status"]));

            // Signing in again claims nothing more: the claimed record is skipped.
            player.Stop();
            var again = HomeTests.AtHome("rider1@example.com", "password1");
            Assert.True(again.WaitUntil(() => again.Show().Contains("templateScreen/txtLevel \"2\"")), again.Show());
            Assert.Equal(100, (int)rider["pointRank"]);
            Assert.Equal(1100, (int)rider["point"]);
        }

        [Fact]
        public void TheRankLevelCountsFromTheThresholdThePointsReach()
        {
            using var server = ServerFixture.Start();
            var rider = server.Store.List("riders").OfType<JsonObject>().Single(r => (int)r["userId"] == 1);
            rider["pointRank"] = 300;
            var player = HomeTests.AtHome("rider1@example.com", "password1");

            // 300 points reach A's threshold exactly: level 3.
            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtLevel \"3\"")), player.Show());
            Assert.Equal(300, (int)rider["pointRank"]);
        }
    }
}
