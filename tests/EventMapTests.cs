/*
 * Drives a signed-in rider from home into the event screen's calendar and the race screen,
 * clicking through the host's UI. It checks what the screens show, what the server store holds,
 * and what RuntimeData and RoomManager end up with. AtCalendar waits until the event screen has
 * loaded both events and the registered list, and Day relies on that loaded list to turn the
 * calendar and build a cell path. The race tests read and edit the store's reservations and
 * courses lists directly, so edits made before signing in shape what the screens later read.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The event and race map screens (MapEventScreen, MapRaceScreen) and the event calendar (CalendarPanel,
    /// DetailCalendarController), opened from home, through the host's scenes and the stand-in game server.</summary>
    [Collection("player")]
    public class EventMapTests
    {
        [Fact]
        public void TheCalendarMarksEventDaysAndTellsWhichAreRegistered()
        {
            using var server = ServerFixture.Start();
            var player = AtCalendar();
            var day = Day(player, 3);
            // An event day carries the marker beside its content.
            Assert.Equal(2, player.Find(day).transform.childCount);

            // Clicking the day opens the detail panel; the registered label appears only once the
            // detail is filled in, so it is waited for rather than asserted at once.
            player.Execute($"click {day}/content");
            Assert.True(player.WaitUntil(() => player.Show().Contains("予約済み")), player.Show());
            Assert.Contains("朝のイベントライド", player.Find("detailCalendar/txtContent").GetComponent<Text>().text);
            // The detail button of a registered event's day, too, opens that day's ride data.
            player.Execute("click btnDataDetail");
            Assert.True(player.Find("Canvas/checkDataScreen").activeSelf);
        }

        [Fact]
        public void ADaysDetailShowsThatDaysEventsOnly()
        {
            using var server = ServerFixture.Start();
            var player = AtCalendar();
            player.Execute($"click {Day(player, 3)}/content");
            // Event 4 starts a day after event 3.
            player.Execute($"click {Day(player, 4)}/content");
            var text = player.Find("detailCalendar/txtContent").GetComponent<Text>().text;
            Assert.Contains("峠ヒルクライムイベント", text);
            Assert.DoesNotContain("朝のイベントライド", text);
        }

        /// <summary>rider1 at the event screen's calendar, once the screen has read the events.</summary>
        static Player AtCalendar()
        {
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnEvent");
            // Day below reads eventInfos, so the calendar is opened only once both events and the
            // registered list have arrived.
            Assert.True(player.WaitUntil(() => RuntimeData.eventInfos.Length == 2 && RuntimeData.registeredEvents != null), player.Show());
            player.Execute("click btnCalendar");
            return player;
        }

        /// <summary>The calendar's cell of the event's day, the calendar turned to the event's month.</summary>
        static string Day(Player player, int id)
        {
            // First throws if the id is not among the loaded events, failing the test early.
            var info = RuntimeData.eventInfos.First(e => e.id == id);
            // Only one forward turn is made, so the event is expected in the shown month or the
            // one after it.
            if (info.month != Object.FindObjectOfType<Calendar>().currDate.Month) player.Execute("click btnNextMonth");
            // Cells run Sunday-first, and the month's first weekday (Sunday is 0) is the offset of
            // day 1. For a month starting on Wednesday (3), day 10 gives 3 + 10 - 1 = 12, which is
            // week 1, day 5.
            var cell = (int)new System.DateTime(info.year, info.month, 1).DayOfWeek + info.day - 1;
            return $"weeks/week{cell / 7}/day{cell % 7}";
        }

        [Fact]
        public void ARiderRegistersForTheShownRaceAndCancels()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider2@example.com", "password2");
            player.Execute("click btnRace");
            // The race screen has loaded once the shown race's player count reads 0, before anyone
            // registers.
            Assert.True(player.WaitUntil(() => player.Show().Contains("raceScreen/textNumberPlayer \"<size=12><color=#C8C8C8>現在のプレイヤー数</color></size> 0 ")), player.Show());

            player.Execute("click raceScreen/btnRegister");
            Assert.True(player.WaitUntil(() => player.Show().Contains("raceScreen/btnCancelRegister [button]")), player.Show());
            // The shown race is course 6; registering stores a reservation of that course for
            // rider2 (user 2).
            Assert.Contains(server.Store.List("reservations").OfType<JsonObject>(), r => (int)r["courseId"] == 6 && (int)r["userId"] == 2);

            player.Execute("click raceScreen/btnCancelRegister");
            Assert.True(player.WaitUntil(() => player.Show().Contains("raceScreen/btnRegister [button]")), player.Show());
            // After cancelling, no reservation of course 6 is left at all, not just none of
            // rider2's.
            Assert.DoesNotContain(server.Store.List("reservations").OfType<JsonObject>(), r => (int)r["courseId"] == 6);
        }

        [Fact]
        public void WithARegisteredEventAboutToStartTheRaceScreenRegistersTheShownRace()
        {
            using var server = ServerFixture.Start();
            // rider1's event 3 starts in two minutes: home's slide shows it, the race list offers home's join buttons for it.
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("EventName \"朝のイベントライド\"")), player.Show());
            player.Execute("click btnRace");
            // The race screen's register button and home's demo join button must both show in the
            // same view.
            Assert.True(player.WaitUntil(() => player.Show().Contains("raceScreen/btnRegister [button]") && player.Show().Contains("joinButtons/btnDemo [button]")), player.Show());

            player.Execute("click raceScreen/btnRegister");
            // The store is polled until rider1's reservation of course 6 appears, rather than read
            // once.
            Assert.True(player.WaitUntil(() => server.Store.List("reservations").OfType<JsonObject>().Any(r => (int)r["courseId"] == 6 && (int)r["userId"] == 1)), player.Show());
        }

        [Fact]
        public void AFullRaceClosesRegistrationAndAStartedEventOffersOnlySpectating()
        {
            using var server = ServerFixture.Start();
            // Riders 1 and 3 already hold course 6, so rider2 finds the race full and its register
            // button disabled.
            foreach (var userId in new[] { 1, 3 })
                server.Store.List("reservations").Add(new JsonObject { ["courseId"] = 6, ["userId"] = userId });
            // A negative start puts event 3 sixty seconds in the past, so the event screen offers
            // spectating instead of registering.
            server.Store.List("courses").OfType<JsonObject>().Single(c => (int)c["id"] == 3)["startInSeconds"] = -60.0;
            var player = HomeTests.AtHome("rider2@example.com", "password2");
            player.Execute("click btnRace");
            Assert.True(player.WaitUntil(() => player.Show().Contains("raceScreen/btnRegister [button disabled]")), player.Show());

            player.Execute("click templateScreen/btnBackToHome");
            Assert.True(player.WaitUntil(() => player.Show().Contains("homeScreen/btnEvent [button]")), player.Show());
            player.Execute("wait 1");
            player.Execute("click btnEvent");
            Assert.True(player.WaitUntil(() => player.Show().Contains("eventScreen/btnSpectator [button]")), player.Show());
            var shown = player.Show();
            Assert.DoesNotContain("eventScreen/btnRegister [", shown);
            Assert.DoesNotContain("eventScreen/btnCancelRegister [", shown);
            player.Execute("click eventScreen/btnSpectator");
            // Spectating sets the room mode to 5 and shows the loading panel.
            Assert.Equal(5, jp.co.galvivio.Application.RoomManagement.RoomManager.mode);
            Assert.True(player.Find("eventScreen/loading").activeSelf);
        }
    }
}
