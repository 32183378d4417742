using System.Linq;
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
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnEvent");
            Assert.True(player.WaitUntil(() => RuntimeData.eventInfos.Length == 2 && RuntimeData.registeredEvents != null), player.Show());

            player.Execute("click btnCalendar");
            var first = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, 1);
            var registered = RuntimeData.eventInfos.First(e => e.id == 3);
            if (registered.month != first.Month) player.Execute("click btnNextMonth");
            var cell = (int)new System.DateTime(registered.year, registered.month, 1).DayOfWeek + registered.day - 1;
            var day = $"weeks/week{cell / 7}/day{cell % 7}";
            // An event day carries the marker beside its content.
            Assert.Equal(2, player.Find(day).transform.childCount);

            player.Execute($"click {day}/content");
            Assert.True(player.WaitUntil(() => player.Show().Contains("予約済み")), player.Show());
            Assert.Contains("朝のイベントライド", player.Find("detailCalendar/txtContent").GetComponent<Text>().text);
            // The detail button of a registered event's day, too, opens that day's ride data.
            player.Execute("click btnDataDetail");
            Assert.True(player.Find("Canvas/checkDataScreen").activeSelf);
        }
    }
}
