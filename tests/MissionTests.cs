/*
 * Drives a signed-in rider's mission screen through the host's player and checks each effect
 * twice: in the text dump from Show() and in the records of the game server's store. Each test
 * starts its own server, disposed when the test ends, and reaches the list through AtMissions,
 * which waits for the screen and asserts its counter. Row finds the n-th cloned row by its
 * "#index" suffix. Rider and Mission read user 1's JSON records straight from the store. Reopen
 * goes home and back so that the list is rebuilt from the missions read since.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Cysharp.Threading.Tasks;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>The rider's missions (MissionScreen, its rows and home's daily mission widget), through the host's scenes
    /// and the stand-in game server. rider1 has 1,000 points; its missions, as listed: 1日に5km走る, 1日に10km走る and
    /// 1日に30分走る uncompleted, 1日に200kcal消費する (50 points) and the weekly race (200) completed, 1日に15分走る
    /// finished.</summary>
    [Collection("player")]
    public class MissionTests
    {
        /// <summary>
        /// Every row carries this cloned-prefab name, so "#n" after it picks one row, counted from
        /// 1: Row(player, 1) is the first listed mission, 1日に5km走る.
        /// </summary>
        const string Rows = "scrollDaily/content/UIScrollItemMission(Clone)";

        [Fact]
        public void ClaimingACompletedMissionAddsItsPointsAndFinishesIt()
        {
            using var server = ServerFixture.Start();
            var player = AtMissions();
            Assert.Contains("missionScreen/txtPoint \"ポイント: 1,000\"", player.Show());
            // Row 4 is the first completed mission in listed order, after the two distance rides
            // and the 30-minute ride at rows 1 to 3.
            var claimed = Row(player, 4);
            Assert.Equal("1日に200kcal消費する", claimed.transform.Find("nameMission").GetComponent<UnityEngine.UI.Text>().text);

            // "#1" lands on row 4's button because rows 1 to 3 keep theirs hidden (see the next
            // test), so it is the first claim button shown.
            player.Execute("click " + Rows + "/btnClaimPrize#1");
            // WaitUntil keeps the player's frames running while the claim goes to the server and
            // back: 1,000 + 50 = 1,050.
            Assert.True(player.WaitUntil(() => player.Show().Contains("missionScreen/txtPoint \"ポイント: 1,050\"")), player.Show());
            Assert.Contains("templateScreen/point \"1,050\"", player.Show());
            // The store must agree with the screen; mission 2 is the 200 kcal mission just
            // claimed.
            Assert.Equal(1050, (int)Rider(server)["point"]);
            Assert.Equal("FINISHED", (string)Mission(server, 2)["status"]);
            // The claimed row leaves the list; opened again, the list shows it finished, its button disabled.
            Assert.False(claimed.activeSelf);
            Reopen(player);
            Assert.Contains(Rows + "/nameMission \"1日に200kcal消費する\"", player.Show());
            // In the rebuilt list the finished mission sits at row 5, one place lower than before
            // the claim.
            var button = Row(player, 5).transform.Find("btnClaimPrize");
            Assert.Equal("1日に200kcal消費する", Row(player, 5).transform.Find("nameMission").GetComponent<UnityEngine.UI.Text>().text);
            Assert.False(button.GetComponent<UnityEngine.UI.Button>().interactable);
            // A finished row keeps its button but disables it and relabels it.
            Assert.Equal("済み", button.GetComponentInChildren<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void AnUnfinishedMissionOffersNoClaimAndTheServerRefusesOne()
        {
            using var server = ServerFixture.Start();
            var player = AtMissions();
            Assert.Equal("1日に5km走る", Row(player, 1).transform.Find("nameMission").GetComponent<UnityEngine.UI.Text>().text);
            Assert.False(Row(player, 1).transform.Find("btnClaimPrize").gameObject.activeSelf);
            // Only enabled buttons print as "[button]", so this counts the two completed missions,
            // 200 kcal and the weekly race.
            Assert.Equal(2, player.Show().Split('\n').Count(l => l.Contains(Rows + "/btnClaimPrize [button]")));

            // Calls the API directly, bypassing the screen, to claim mission 1, whose row offers
            // no button.
            var refused = Networking.Api.Mission.PutEarnMissionReward(1);
            // The request completes on the player's frame loop, so frames are pumped until its
            // status is done.
            Assert.True(player.WaitUntil(() => refused.Status.IsCompleted()));
            // The result pairs a success flag with the server's message; here it is a refusal
            // saying the mission is not yet achieved.
            Assert.Equal(System.Tuple.Create(false, "このミッションはまだ達成されていません。"), refused.GetAwaiter().GetResult());
            // The refusal changes nothing: the status and the 1,000 points stay as they were.
            Assert.Equal("UNCOMPLETED", (string)Mission(server, 1)["status"]);
            Assert.Equal(1000, (int)Rider(server)["point"]);
        }

        [Fact]
        public void ClaimAllClaimsTheCompletedOnesAndIsDisabledWithoutOne()
        {
            using var server = ServerFixture.Start();
            var player = AtMissions();
            // Claim-all is enabled while at least one completed mission waits.
            Assert.Contains("missionScreen/btnClaimAllReward [button]", player.Show());

            // One claimed by its row first: claiming all then claims only the one left.
            player.Execute("click " + Rows + "/btnClaimPrize#1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("missionScreen/txtPoint \"ポイント: 1,050\"")), player.Show());
            // Only the weekly race is left to claim, so claim-all adds its 200 points: 1,050 + 200
            // = 1,250.
            player.Execute("click btnClaimAllReward");
            Assert.True(player.WaitUntil(() => player.Show().Contains("missionScreen/txtPoint \"ポイント: 1,250\"")), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/point \"1,250\"")), player.Show());
            // Claim-all shows no popup after it succeeds.
            Assert.DoesNotContain("[popup]", player.Show());
            Assert.Equal(1250, (int)Rider(server)["point"]);
            Assert.Equal("FINISHED", (string)Mission(server, 3)["status"]);

            Reopen(player);
            Assert.Contains("missionScreen/btnClaimAllReward [button disabled]", player.Show());
            // The counter counts completed and finished missions together. Before the claims it
            // read 3/6 from 2 completed plus 1 finished; now it reads 3/6 from 3 finished.
            Assert.Contains("missionScreen/txtMissionNumber \"3/6\"", player.Show());
            // No claim button is left enabled.
            Assert.DoesNotContain(Rows + "/btnClaimPrize [button]", player.Show());
        }

        [Fact]
        public void AReusedRowOffersAndClaimsOnlyItsLatestMission()
        {
            using var server = ServerFixture.Start();
            var player = AtMissions();
            // The row of an uncompleted mission, whose claim button is hidden, set again to the completed ones in turn.
            var row = Row(player, 1).GetComponent<UIScrollItemMission>();
            // The row is set twice. The claim below proves that the second call replaces the first
            // binding and does not add to it.
            row.SetDataMissionDaily(RuntimeData.dailyPlayerMissions.Single(m => m.missionId == 2));
            row.SetDataMissionDaily(RuntimeData.dailyPlayerMissions.Single(m => m.missionId == 3));
            Assert.True(row.btnClaimPrize.gameObject.activeSelf);
            Assert.True(row.btnClaimPrize.interactable);

            player.Execute("click " + Rows + "/btnClaimPrize#1");
            // 1,000 + 200 = 1,200: mission 3's reward alone. The 50 points of mission 2 would have
            // made 1,250.
            Assert.True(player.WaitUntil(() => player.Show().Contains("missionScreen/txtPoint \"ポイント: 1,200\"")), player.Show());
            Assert.Equal("FINISHED", (string)Mission(server, 3)["status"]);
            // Mission 2, the row's earlier binding, stays unclaimed.
            Assert.Equal("COMPLETED", (string)Mission(server, 2)["status"]);
        }

        [Fact]
        public void TheHomeWidgetShowsTheEasiestOpenDailyMissionOfEachType()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            // The widget's buttons appear only after home has loaded the missions, so the test
            // waits for them.
            Assert.True(player.WaitUntil(() => player.Show().Contains("dailyMission/btnDistance [button]")), player.Show());

            // Of the 5 km and 10 km rides, the 5 km one, 2 km done.
            player.Execute("click dailyMission/btnDistance");
            var shown = player.Show();
            Assert.Contains("dailyMission/CurrentMission \"  距離  <size=40>2</size> km\"", shown);
            Assert.Contains("dailyMission/NextMission \"目標 <size=40><color=#85D937>5</color></size> km\"", shown);
            // 2 km of 5 km gives 40%.
            Assert.Contains("dailyMission/MissionContent \"達成率 <size=20>40</size><size=15>%</size>\"", shown);

            // The 30-minute ride (the 15-minute one is finished), 10 minutes done.
            player.Execute("click dailyMission/btnTime");
            shown = player.Show();
            Assert.Contains("dailyMission/CurrentMission \"  時間  <size=40>10</size> 分\"", shown);
            Assert.Contains("dailyMission/NextMission \"目標 <size=40><color=#85D937>30</color></size> 分\"", shown);
            // 10 of 30 minutes is 33.3%, shown as 33.
            Assert.Contains("dailyMission/MissionContent \"達成率 <size=20>33</size><size=15>%</size>\"", shown);

            // No calorie mission is open: the completed one, in full.
            player.Execute("click dailyMission/btnKcal");
            shown = player.Show();
            Assert.Contains("dailyMission/CurrentMission \"  カロリー  <size=40>200</size> kcal\"", shown);
            // A completed mission is shown at its full target, 100%.
            Assert.Contains("dailyMission/MissionContent \"達成率 <size=20>100</size><size=15>%</size>\"", shown);
        }

        internal static Player AtMissions()
        {
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            var home = player.Find("Canvas/homeScreen");
            player.Execute("click bottom/btnMission");
            // The screen is usable only once home is hidden and the fade blocker is off; clicks
            // made earlier could be lost.
            Assert.True(player.WaitUntil(() => !home.activeSelf && FadeController.Instance.Blocker.activeSelf == false), player.Show());
            Assert.Contains("missionScreen/txtMissionNumber \"3/6\"", player.Show());
            return player;
        }

        /// <summary>Home and back: the mission screen builds its list again from the missions read since.</summary>
        static void Reopen(Player player)
        {
            // Holds the old row so the wait below can tell that the list was really rebuilt, not
            // just shown again.
            var first = Row(player, 1);
            var screen = player.Find("Canvas/missionScreen");
            player.Execute("click bottom/btnHome");
            Assert.True(player.WaitUntil(() => !screen.activeSelf && FadeController.Instance.Blocker.activeSelf == false), player.Show());
            player.Execute("click bottom/btnMission");
            // UnityEngine.Object's == treats a destroyed object as null, so first == null means
            // the old rows were destroyed and new ones made.
            Assert.True(player.WaitUntil(() => first == null && screen.activeSelf && FadeController.Instance.Blocker.activeSelf == false), player.Show());
        }

        static UnityEngine.GameObject Row(Player player, int index) => player.Find(Rows + "#" + index);

        /// <summary>
        /// Reads the live store record, so changes the client makes through the server show up
        /// here.
        /// </summary>
        static JsonObject Rider(GameServer.Server server) => server.Store.List("riders").OfType<JsonObject>().First(r => (int)r["userId"] == 1);

        /// <summary>
        /// Single throws if user 1 has no record, or more than one, for the mission.
        /// </summary>
        static JsonObject Mission(GameServer.Server server, int id) =>
            server.Store.List("missionPlayers").OfType<JsonObject>().Single(m => (int)m["userId"] == 1 && (int)m["missionId"] == id);
    }
}
