/*
 * Drives home's training list as a signed-in rider through the host's Player commands. It checks a
 * course's screen, its ghost rows and the Colyseus game room that the race buttons join.
 * OpenTraining opens the list and waits until both course rows are shown, and AtCourse then picks
 * a row and waits for its ghosts. Lines pulls the shown values of matching lines out of Show, so
 * names can be compared in order. Tests change the started server's store or RuntimeData before
 * the step that reads them. AtCourse and Lines are internal, so other test classes can reach them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using Player = Host.Player;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The training list (MapTrainningScreen, mode 4) through home's training button: its courses (the free
    /// course 81 first for a rider without premium), a course's map, its ghosts (the course's results and pro ghosts) and
    /// NPCs, the device and download checks before the training room. The game room's ride is another part: these
    /// tests stop at the room the list joins.</summary>
    [Collection("player")]
    public class TrainingTests
    {
        [Fact]
        public void ACourseShowsItsMapAndGhostsAndRaceAsksForADeviceAndTheVideoThenJoinsTheTrainingRoom()
        {
            using var server = ServerFixture.Start();
            // For rider 1, who has no premium, row 1 is the free course 81, whose room the race
            // joins later.
            var player = AtCourse("rider1@example.com", "password1", 1);
            var shown = player.Show();
            Assert.Contains("trainingScreen/textName \"湖畔トレーニング\"", shown);
            Assert.Contains("trainingScreen/mapbox/container//Population \"910m\"", shown);
            // rider1 rode the course: its four fastest results, then the pro ghost.
            var names = Lines(shown, "ItemListGhost(Clone)/txtName");
            // Lines keeps the shown quote marks, so the expected names include them.
            Assert.Equal(new[] { "\"ライダー1\"", "\"ライダー1\"", "\"ライダー1\"", "\"ライダー1\"", "\"プロライダー\"" }, names);
            Assert.Contains("ItemListGhost(Clone)/txtTime \"00:15:00\"", shown);

            player.Execute("click btnRace");
            // No bike is connected, so the race asks first. Yes leads on to the download offer,
            // and a second yes joins the room.
            Assert.Contains("PopupYesNo(Clone)/message \"デバイスが接続されていないため、走行できません。ライドスタートしますか？\"", player.Show());
            player.Execute("click buttonYes");
            Assert.Contains("PopupYesNo(Clone)/message \"コースのデータをダウンロードしておくと、ライド中の景色がきれいになります。\"", player.Show());
            player.Execute("click buttonYes");
            // The join is asynchronous, so the room name is polled; the room then reports the
            // PLAYER client type and mode 4.
            Assert.True(player.WaitUntil(() => RoomManager.Instance.GameRoom.RoomName == "TRAINING_81"), player.Show());
            Assert.Equal("PLAYER", RoomManager.Instance.GameRoom.Options["clientType"]);
            Assert.Equal(4, RoomManager.mode);
        }

        [Fact]
        public void WithoutOwnResultsThreeAreGhostsAndTheNextAreNpcsThatTheGhostRaceTakesWithTheChosenGhost()
        {
            using var server = ServerFixture.Start();
            // A course without resolutions still loads.
            server.Store.List("courses").OfType<JsonObject>().Single(c => (int)c["id"] == 81).Remove("resolutions");
            var player = AtCourse("rider2@example.com", "password2", 1);
            // Rider 2 has no result on this course, so the list shows three of rider 1's results
            // and then the pro ghost, four rows in all.
            Assert.Equal(new[] { "\"ライダー1\"", "\"ライダー1\"", "\"ライダー1\"", "\"プロライダー\"" }, Lines(player.Show(), "ItemListGhost(Clone)/txtName"));

            // Row 4 is the pro ghost, and the NPC toggle adds NPCs to the ghost race.
            player.Execute("click ItemListGhost(Clone)#4");
            player.Execute("click npcToggle");
            player.Execute("click btnRaceWithGhost");
            Assert.True(player.WaitUntil(() => RoomManager.Instance.GameRoom.RoomName == "TRAINING_81"), player.Show());
            var options = RoomManager.Instance.GameRoom.Options;
            // The chosen pro ghost reaches the room as ghostId 1 and the NPCs as ids 9 and 10.
            Assert.Equal(1, options["ghostId"]);
            Assert.Equal(new[] { 9, 10 }, ((IEnumerable<int>)options["npc"]).ToArray());
            Assert.True(RuntimeData.isProRacing);
        }

        [Fact]
        public void WithADeviceAndTheVideoRaceJoinsAtOnceAndAPaidCourseOpensWithPremium()
        {
            using var server = ServerFixture.Start();
            // Subscribing rider 1 in the store before sign-in gives premium, which keeps the paid
            // course 7 in row 1.
            GameServer.Endpoints.Subscribe(server.Store.Rider(1), server.Store.List("plans")[0].AsObject());
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnMenu");
            player.Execute("click btnSettingDevice");
            Assert.True(player.WaitUntil(() => player.Show().Contains("FTMS Indoor Bike/btnClick/Text \"接続\"")), player.Show());
            player.Execute("click FTMS Indoor Bike/btnClick");
            Assert.True(player.WaitUntil(() => BLEManager.Instance.connectedDevices.Count == 1), player.Show());
            player.Execute("click btnFinishScreen");
            // An empty file at the video path, built from persistentDataPath and course id 7, is
            // what the download check finds.
            var video = string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, 7);
            Directory.CreateDirectory(Path.GetDirectoryName(video));
            File.WriteAllText(video, "");

            OpenTraining(player);
            // With premium the paid course keeps its place and name.
            player.Execute("click ItemListCourse(Clone)#1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("trainingScreen/textName \"峠ヒルクライムトレーニング\"")), player.Show());
            Assert.Contains("trainingScreen/mapbox/container//Population \"940m\"", player.Show());
            player.Execute("click btnRace");
            // With a bike connected and the video on disk, neither popup opens, and the race joins
            // TRAINING_7 outside demo mode.
            Assert.DoesNotContain("[popup]", player.Show());
            Assert.True(player.WaitUntil(() => RoomManager.Instance.GameRoom.RoomName == "TRAINING_7"), player.Show());
            Assert.False(BLEManager.Instance.IsDemo);
        }

        [Fact]
        public void OpenedBeforeHomeCountedTheCoursesTheListStillHasThem()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            Assert.True(player.WaitUntil(() => RuntimeData.courseCount > 0));
            // Setting courseCount back to 0 after home filled it in mimics opening the list before
            // home counted the courses, and the list must still show both.
            RuntimeData.courseCount = 0;
            player.Execute("click homeScreen/btnTraining");
            Assert.True(player.WaitUntil(() => Lines(player.Show(), "ItemListCourse(Clone)/text").Length == 2), player.Show());
            Assert.Equal(new[] { "\"湖畔トレーニング無料\"", "\"峠ヒルクライムトレーニング\"" }, Lines(player.Show(), "ItemListCourse(Clone)/text"));
        }

        /// <summary>The rider at home, the training list open and its Nth course (counted as `show` lists them) picked.</summary>
        internal static Player AtCourse(string email, string password, int row)
        {
            var player = HomeTests.AtHome(email, password);
            OpenTraining(player);
            // The row number is 1-based, matching the #N suffix that a click uses.
            player.Execute("click ItemListCourse(Clone)#" + row);
            // The pro ghost's row comes after the rider results, so once it is shown the ghost
            // list has loaded.
            Assert.True(player.WaitUntil(() => player.Show().Contains("ItemListGhost(Clone)/txtName \"プロライダー\"")), player.Show());
            return player;
        }

        static void OpenTraining(Player player)
        {
            player.Execute("click homeScreen/btnTraining");
            // Two course rows mean the list has loaded.
            Assert.True(player.WaitUntil(() => Lines(player.Show(), "ItemListCourse(Clone)/text").Length == 2), player.Show());
        }

        /// <summary>The shown values of the lines whose path ends with the tail, in order.</summary>
        internal static string[] Lines(string shown, string tail) => shown.Split('\n')
            .Where(l => l.Contains(tail + " ")).Select(l => l.Substring(l.IndexOf(tail + " ") + tail.Length + 1).Trim()).ToArray();
    }
}
