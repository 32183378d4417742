/*
 * Opens the share-ride list from home and checks booking, editing, creating, deleting, sorting and
 * the start time shown, against the server's seeded shareRides, courses and riders. AtList signs
 * in, opens the list and waits for the first ride's booked-rider count, which shows the list has
 * loaded. When a test needs another host, a test rider or fewer rides, it changes server.Store
 * before the list opens. Rows are found through RideTests.Row, so the order of rows in the shown
 * output decides which one is clicked.
 */
using System.Linq;
using System.Text.Json.Nodes;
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

            // The list counts as loaded once the booked-rider count of one shows for the focused
            // ride.
            Assert.True(player.WaitUntil(() => player.Show().Contains("freerideScreen/txtPlayerCount \"参加予約者一覧 (1/")), player.Show());
            var shown = player.Show();
            Assert.Contains("srScroll/content/ItemListCourse(Clone)/text \"週末の峠ライド\"", shown);
            Assert.Contains("srScroll/content/ItemListCourse(Clone)/text \"湖畔シェアライド\"", shown);
            Assert.Contains("freerideScreen/textHostName \"ライダー2\"", shown);
            Assert.Contains("ItemListPlayer(Clone)/Nickname \"ライダー2 (ホスト)\"", shown);
            Assert.Contains("freerideScreen/btnEditSR [button]", shown);
            // The host's own ride shows its book button disabled.
            Assert.Contains("freerideScreen/btnRegisterSR [button disabled]", shown);
            // The seed's course distances are metres and its courses have video times.
            Assert.Contains("freerideScreen/textDistance \"5.74 km\"", shown);
            Assert.Contains("ItemListCourse(Clone)/Time \"12m 14s\"", shown);
        }

        [Fact]
        public void OpenedASecondTimeTheListsJoinButtonStillEntersTheLobby()
        {
            using var server = ServerFixture.Start();
            var player = AtList("rider2@example.com", "password2");
            player.Execute($"click ItemListCourse(Clone)#{RideTests.Row(player, "湖畔シェアライド")}");
            Assert.True(player.WaitUntil(() => player.Show().Contains("freerideScreen/textName \"湖畔コース\"")), player.Show());
            player.Execute("click freerideScreen/btnBack");
            player.Execute("click btnFreeRideMode");
            // The reloaded list has focused its first ride again.
            Assert.True(player.WaitUntil(() => player.Show().Contains("freerideScreen/textName \"山岳コース\"")), player.Show());
            player.Execute($"click ItemListCourse(Clone)#{RideTests.Row(player, "湖畔シェアライド")}");
            // Waits until the focused ride is id 1 and its join button shows, so the click lands
            // on that ride.
            Assert.True(player.WaitUntil(() => RuntimeData.currentFocusShareRide.id == 1 && player.Show().Contains("freerideScreen/btnJoinSR [button]")), player.Show());
            player.Execute("click btnJoinSR");
            Assert.True(player.WaitUntil(() => player.Show().Contains("joinSRPanel/btnReady [button]")), player.Show());
        }

        [Fact]
        public void TheFirstEditOfASessionShowsTheRidesStartAndSaves()
        {
            using var server = ServerFixture.Start();
            var player = AtList("rider2@example.com", "password2");
            player.Execute("click btnEditSR");
            // The start is parsed from the focused ride and put in local time, which is how the
            // edit form shows its day.
            var start = System.DateTime.Parse(RuntimeData.currentFocusShareRide.startAt).ToLocalTime();
            Assert.Contains($"startDate/Day/value [input] \"{start.Day}\"", player.Show());
            player.Execute("click btnCreateCourse");
            Assert.True(player.WaitUntil(() => player.Show().Contains("シェアライドを編集に成功しました。")), player.Show());
        }

        [Fact]
        public void DeletingTheOnlyHostedRideTurnsCreateOn()
        {
            using var server = ServerFixture.Start();
            // With the second seeded ride removed and hostCount set to 1, rider 2 hosts one ride,
            // so create starts disabled.
            server.Store.List("shareRides").RemoveAt(1);
            server.Store.Rider(2)["hostCount"] = 1;
            var player = AtList("rider2@example.com", "password2");
            Assert.Contains("freerideScreen/btnCreateSR [button disabled]", player.Show());
            player.Execute("click btnEditSR");
            player.Execute("click btnCancelCreate");
            player.Execute("click PopupYesNo(Clone)/buttonYes");
            // Once the delete is confirmed the host count shows 0, and create turns on.
            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtHostCount \"0\"")), player.Show());
            Assert.Contains("freerideScreen/btnCreateSR [button]", player.Show());
        }

        [Fact]
        public void UnderAJapaneseClockTheListShowsTheStartLessFifteenMinutesOnA24HourLocalClock()
        {
            using var server = ServerFixture.Start();
            var day = System.DateTime.UtcNow.Date.AddDays(1);
            // 14:30 UTC tomorrow is 23:30 in Tokyo at UTC+9; fifteen minutes earlier gives the
            // 23:15 expected below.
            server.Store.List("shareRides").OfType<JsonObject>().First(r => (int)r["id"] == 1)["startAt"] = day.ToString("yyyy-MM-dd") + "T14:30:00.000Z";
            var zone = System.Environment.GetEnvironmentVariable("TZ");
            try
            {
                System.Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
                // Clears TimeZoneInfo's cache so the local zone is read again from the new TZ.
                System.TimeZoneInfo.ClearCachedData();
                var player = AtList("rider2@example.com", "password2");
                player.Execute($"click ItemListCourse(Clone)#{RideTests.Row(player, "湖畔シェアライド")}");
                Assert.True(player.WaitUntil(() => player.Show().Contains($"freerideScreen/textStartTime \"{day:MM}月{day:dd}日 23:15\"")), player.Show());
            }
            finally
            {
                // Restores the earlier TZ even when an assert fails, and clears the cache again so
                // later tests get their own zone back.
                System.Environment.SetEnvironmentVariable("TZ", zone);
                System.TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void TheTimeSwitchSortsTheRidesByTheirCoursesVideoTime()
        {
            using var server = ServerFixture.Start();
            // Course 1's video time is set to 2000, which the time sort uses to move the ride from
            // row 2 to row 1.
            server.Store.List("courses").OfType<JsonObject>().First(c => (int)c["id"] == 1)["videoTime"] = 2000;
            var player = AtList("rider2@example.com", "password2");
            Assert.Equal(2, RideTests.Row(player, "湖畔シェアライド"));
            player.Execute("click toggleSortTime");
            Assert.True(player.WaitUntil(() => RideTests.Row(player, "湖畔シェアライド") == 1), player.Show());
        }

        [Fact]
        public void ARiderBooksTheFocusedRideAndCancelsAfterConfirming()
        {
            using var server = ServerFixture.Start();
            server.Store.Rider(1)["isTest"] = 1;
            var player = AtList("rider1@example.com", "password1");

            player.Execute("click btnRegisterSR");
            Assert.True(player.WaitUntil(() => player.Show().Contains("ItemListPlayer(Clone)/Nickname \"ライダー1\"")), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("txtBtnRegisterSR \"予約取り消し\"")), player.Show());
            Assert.Contains("templateScreen/txtRegistedCount \"1\"", player.Show());

            player.Execute("click btnRegisterSR");
            // Cancelling asks first; buttonYes confirms, and only then is the rider taken off the
            // list.
            player.Execute("click PopupYesNo(Clone)/buttonYes");
            Assert.True(player.WaitUntil(() => !player.Show().Contains("ItemListPlayer(Clone)/Nickname \"ライダー1\"")), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("txtBtnRegisterSR \"予約\"")), player.Show());
            Assert.Contains("templateScreen/txtRegistedCount \"0\"", player.Show());
        }

        [Fact]
        public void OpenedASecondTimeTheBookButtonBooksOnceWithoutAsking()
        {
            using var server = ServerFixture.Start();
            server.Store.Rider(1)["isTest"] = 1;
            var player = AtList("rider1@example.com", "password1");
            // The list is closed and opened again before booking; the book that follows must
            // happen at once, with no confirm popup.
            player.Execute("click freerideScreen/btnBack");
            player.Execute("click btnFreeRideMode");
            Assert.True(player.WaitUntil(() => player.Show().Contains("freerideScreen/btnRegisterSR [button]")), player.Show());

            player.Execute("click btnRegisterSR");
            Assert.True(player.WaitUntil(() => player.Show().Contains("ItemListPlayer(Clone)/Nickname \"ライダー1\"")), player.Show());
            Assert.Contains("templateScreen/txtRegistedCount \"1\"", player.Show());
            Assert.DoesNotContain("PopupYesNo(Clone)", player.Show());
        }

        [Fact]
        public void AHostCreatesARideOnceEveryFieldIsFilledThenEditsAndDeletesIt()
        {
            using var server = ServerFixture.Start();
            server.Store.Rider(1)["isTest"] = 1;
            // isHost on rider 1 is what the enabled create button below depends on.
            server.Store.Rider(1)["isHost"] = true;
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnFreeRideMode");
            Assert.True(player.WaitUntil(() => player.Show().Contains("freerideScreen/btnCreateSR [button]")), player.Show());
            player.Execute("click btnCreateSR");
            Assert.True(player.WaitUntil(() => player.Show().Contains("courseScroll/content/ItemListCourse(Clone)")), player.Show());
            player.Execute("click btnSelectedCourse");

            // An empty field is refused on the screen; nothing reaches the server.
            player.Execute("click btnCreateCourse");
            Assert.True(player.WaitUntil(() => player.Show().Contains("すべてのフィールドに入力してください。")), player.Show());
            player.Execute("click PopupOnlyOK(Clone)/buttonYes");
            // Tomorrow in local time, so the typed start date lies ahead.
            var tomorrow = System.DateTime.Now.AddDays(1);
            // Each field is typed by its settingPanel path, with the date split over year, month
            // and day inputs.
            foreach (var (field, text) in new[] { ("title", "朝練ライド"), ("description", "一緒に走りましょう"), ("thumbnail", "images/course1.png"),
                ("maxParticipant", "5"), ("minParticipant", "2"), ("startDate/Year/value", tomorrow.Year.ToString()), ("startDate/Month/value", tomorrow.Month.ToString()), ("startDate/Day/value", tomorrow.Day.ToString()) })
                player.Execute($"type settingPanel/{field} {text}");
            player.Execute("click btnCreateCourse");
            Assert.True(player.WaitUntil(() => player.Show().Contains("シェアライドを作成に成功しました。")), player.Show());
            var ride = server.Store.List("shareRides").OfType<JsonObject>().Single(r => (string)r["title"] == "朝練ライド");
            // The dropdown's first option (オン) books a voice chat.
            Assert.True((bool)ride["isActiveVoiceChat"]);

            player.Execute("click PopupOnlyOK(Clone)/buttonYes");
            Assert.True(player.WaitUntil(() => player.Show().Contains("freerideScreen/btnEditSR [button]")), player.Show());
            player.Execute("click btnEditSR");
            // Dropdown index 0 is the voice-chat option the ride was created with, still shown
            // when editing.
            Assert.Contains("settingPanel/voiceChat [dropdown 0]", player.Show());
            player.Execute("type settingPanel/title 朝練ライド改");
            player.Execute("click btnCreateCourse");
            Assert.True(player.WaitUntil(() => player.Show().Contains("シェアライドを編集に成功しました。")), player.Show());
            Assert.Equal("朝練ライド改", (string)ride["title"]);
            Assert.True((bool)ride["isActiveVoiceChat"]);

            player.Execute("click PopupOnlyOK(Clone)/buttonYes");
            Assert.True(player.WaitUntil(() => player.Show().Contains("srScroll/content/ItemListCourse(Clone)/text \"朝練ライド改\"")), player.Show());
            player.Execute("click btnEditSR");
            player.Execute("click btnCancelCreate");
            player.Execute("click PopupYesNo(Clone)/buttonYes");
            // The same JsonObject instance is looked for, so only the removal of this ride ends
            // the wait.
            Assert.True(player.WaitUntil(() => !server.Store.List("shareRides").OfType<JsonObject>().Contains(ride)));
            Assert.True(player.WaitUntil(() => !player.Show().Contains("朝練ライド改")), player.Show());
        }

        /// <summary>The rider at the share-ride list, its first ride's booked riders shown.</summary>
        internal static Host.Player AtList(string email, string password)
        {
            var player = HomeTests.AtHome(email, password);
            player.Execute("click btnFreeRideMode");
            // One booked rider shown for the first ride marks the list as loaded before the caller
            // acts.
            Assert.True(player.WaitUntil(() => player.Show().Contains("freerideScreen/txtPlayerCount \"参加予約者一覧 (1/")), player.Show());
            return player;
        }
    }
}
