using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>HomeScene's banners (EventPanel) and its slide of registered events (EventSlideShow), through the
    /// host's scenes and the stand-in game server.</summary>
    [Collection("player")]
    public class HomeEventTests
    {
        /// <summary>
        /// Path prefix of the slide's card; every slide assertion prepends it, so a match comes
        /// from the card under the slide's container and not from another screen's text.
        /// </summary>
        const string Slide = "Canvas/homeScreen/EventSlideShow/container/EventSlideItem(Clone)/";

        [Fact]
        public void TheOnlineBannersLoadAndPageToTheLastOneWhereNextHides()
        {
            using var server = ServerFixture.Start();
            // Three online banners beside the scene's two bundled adverts: the paging limit is the online list's.
            server.Store.List("adImages").Add(new JsonObject { ["id"] = 3, ["name"] = "夏のイベント", ["url"] = "images/ad3.png", ["link"] = "https://example.com/summer" });
            var player = HomeTests.AtHome("rider1@example.com", "password1");

            // Banners includes inactive children, so the count of three covers every page and not
            // only the one shown; each sprite must be loaded before paging starts.
            Assert.True(player.WaitUntil(() => Banners().Length == 3 && Banners().All(b => b.GetComponent<Image>().sprite != null)), player.Show());
            Assert.Equal("https://example.com/campaign", Shown().link);
            Assert.Contains("EventPanel/btnNext [button]", player.Show());
            // On the first page Prev and the page indicator are absent from the dump altogether,
            // not merely disabled.
            Assert.DoesNotContain("EventPanel/btnPrev", player.Show());
            Assert.DoesNotContain("EventPanel/imgCurrent", player.Show());

            player.Execute("click EventPanel/btnNext");
            Assert.Equal("https://example.com/news", Shown().link);
            Assert.Contains("EventPanel/btnNext [button]", player.Show());
            Assert.Contains("EventPanel/btnPrev [button]", player.Show());

            player.Execute("click EventPanel/btnNext");
            Assert.Equal("https://example.com/summer", Shown().link);
            // After two Next clicks the third banner shows and Next leaves the dump: paging stops
            // at the online list's three, not at five.
            Assert.DoesNotContain("EventPanel/btnNext", player.Show());

            // Back from the last banner, Next shows again.
            player.Execute("click EventPanel/btnPrev");
            Assert.Equal("https://example.com/news", Shown().link);
            Assert.Contains("EventPanel/btnNext [button]", player.Show());
        }

        [Fact]
        public void TheEventSlideShowsTheRegisteredSoonEventAndCancelsAndRegistersAgain()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");

            // Event 3 starts about two minutes after the request; rider1 is its only registered rider of 20.
            Assert.True(player.WaitUntil(() => player.Show().Contains(Slide + "TimeRemain \" <size=27>1</size>分\"")), player.Show());
            var shown = player.Show();
            Assert.Contains(Slide + "EventName \"朝のイベントライド\"", shown);
            Assert.Contains(Slide + "PlayerCount \" <size=27>1</size>/20人\"", shown);
            Assert.Contains(Slide + "btnRegister/Text \"やめる\"", shown);

            // While registered, the click cancels: the count drops to 0, the label turns to
            // joining, and Registered confirms the reservation left the server's store.
            player.Execute("click btnRegister");
            Assert.True(player.WaitUntil(() => player.Show().Contains(Slide + "PlayerCount \" <size=27>0</size>/20人\"")), player.Show());
            Assert.Contains(Slide + "btnRegister/Text \"参加する\"", player.Show());
            Assert.False(Registered(server, 3, 1));

            // A second click registers again, bringing both the card's count and the store back to
            // rider1 holding a place.
            player.Execute("click btnRegister");
            Assert.True(player.WaitUntil(() => player.Show().Contains(Slide + "PlayerCount \" <size=27>1</size>/20人\"")), player.Show());
            Assert.Contains(Slide + "btnRegister/Text \"やめる\"", player.Show());
            Assert.True(Registered(server, 3, 1));
        }

        [Fact]
        public void JoiningAFullEventIsDisabledWhileARegisteredRiderCanStillLeave()
        {
            using var server = ServerFixture.Start();
            // Event 3's places lowered to one, which rider2 also holds; rider1 is registered for events 3 and 4.
            Course(server, 3)["reservedPlayerNumber"] = 1;
            server.Store.List("reservations").Add(new JsonObject { ["courseId"] = 3, ["userId"] = 2 });
            server.Store.List("reservations").Add(new JsonObject { ["courseId"] = 4, ["userId"] = 1 });
            var player = HomeTests.AtHome("rider1@example.com", "password1");

            Assert.True(player.WaitUntil(() => ShowsEvent(player, "朝のイベントライド", "2/1人", "やめる", "[button]")), player.Show());
            player.Execute("click btnRegister");
            // After rider1 leaves, 1/1 is full, yet this same card keeps its button enabled; only
            // the card built again after paging back shows it disabled.
            Assert.True(player.WaitUntil(() => ShowsEvent(player, "朝のイベントライド", "1/1人", "参加する", "[button]")), player.Show());
            Assert.False(Registered(server, 3, 1));

            // Event 4, a day away, counts down in hours and stays open. Shown again, event 3 is full for a rider who
            // is not registered.
            player.Execute("click EventSlideShow/btnNext");
            Assert.True(player.WaitUntil(() => ShowsEvent(player, "峠ヒルクライムイベント", "1/20人", "やめる", "[button]") &&
                player.Show().Contains(Slide + "TimeRemain \" <size=27>23</size>時\"")), player.Show());
            player.Execute("click EventSlideShow/btnBack");
            Assert.True(player.WaitUntil(() => ShowsEvent(player, "朝のイベントライド", "1/1人", "参加する", "[button disabled]")), player.Show());
        }

        [Fact]
        public void BackOnHomeTheSlideStartsAgainAtTheFirstEventWithItsButtons()
        {
            using var server = ServerFixture.Start();
            server.Store.List("reservations").Add(new JsonObject { ["courseId"] = 4, ["userId"] = 1 });
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("EventSlideShow/btnNext [button]")), player.Show());
            player.Execute("click EventSlideShow/btnNext");
            Assert.True(player.WaitUntil(() => player.Show().Contains(Slide + "EventName \"峠ヒルクライムイベント\"")), player.Show());

            // Leaving home for the store and coming back builds the slide again, so it restarts at
            // the first event with Back disabled.
            player.Execute("click bottom/btnStore");
            Assert.True(player.WaitUntil(() => !player.Show().Contains("Canvas/homeScreen/")), player.Show());
            player.Execute("click bottom/btnHome");
            Assert.True(player.WaitUntil(() => player.Show().Contains(Slide + "EventName \"朝のイベントライド\"")), player.Show());
            Assert.Contains("EventSlideShow/btnBack [button disabled]", player.Show());
            Assert.Contains("EventSlideShow/btnNext [button]", player.Show());
        }

        [Fact]
        public void JoiningClosesWhenTheStartCountdownEnds()
        {
            using var server = ServerFixture.Start();
            // Event 3's start is moved to eight seconds away, so the countdown reads in seconds
            // and runs out inside the ten-second wait below.
            Course(server, 3)["startInSeconds"] = 8.0;
            server.Store.List("reservations").Add(new JsonObject { ["courseId"] = 4, ["userId"] = 1 });
            var player = HomeTests.AtHome("rider1@example.com", "password1");

            Assert.True(player.WaitUntil(() => player.Show().Contains("秒\"") && ShowsEvent(player, "朝のイベントライド", "1/20人", "やめる", "[button]")), player.Show());
            // Left before the start, the event is not joined again once it has started: not on its card, nor on the
            // card built again when the slide comes back to it.
            player.Execute("click btnRegister");
            Assert.True(player.WaitUntil(() => ShowsEvent(player, "朝のイベントライド", "0/20人", "参加する", "[button]")), player.Show());
            // Once the countdown ends, the button turns disabled even though the label still
            // offers joining.
            Assert.True(player.WaitUntil(() => player.Show().Contains(Slide + "btnRegister [button disabled]"), 10f), player.Show());
            player.Execute("click EventSlideShow/btnNext");
            player.Execute("click EventSlideShow/btnBack");
            // "[button" without its closing bracket matches either button state, so this wait only
            // checks that the card is back; the next line asserts it is disabled.
            Assert.True(player.WaitUntil(() => ShowsEvent(player, "朝のイベントライド", "0/20人", "参加する", "[button")), player.Show());
            Assert.Contains(Slide + "btnRegister [button disabled]", player.Show());
        }

        /// <summary>
        /// Takes the first EventPanel found in the scene and includes inactive children, so banners
        /// on pages not shown are counted too.
        /// </summary>
        static LoadOnlineImageToCanvas[] Banners() =>
            Object.FindObjectsOfType<EventPanel>()[0].GetComponentsInChildren<LoadOnlineImageToCanvas>(true);

        /// <summary>
        /// Single throws unless exactly one banner is active in the hierarchy, so every call also
        /// asserts that the panel shows one banner at a time.
        /// </summary>
        static LoadOnlineImageToCanvas Shown() => Banners().Single(b => b.gameObject.activeInHierarchy);

        /// <summary>
        /// True only when the name, count, button state and label lines all match the same card.
        /// The count is written like "2/1人", and the Replace closes the size tag after the first
        /// number, giving " &lt;size=27&gt;2&lt;/size&gt;/1人".
        /// </summary>
        static bool ShowsEvent(Player player, string name, string count, string label, string button)
        {
            var shown = player.Show();
            return shown.Contains(Slide + "EventName \"" + name + "\"") &&
                   shown.Contains(Slide + "PlayerCount \" <size=27>" + count.Replace("/", "</size>/") + "\"") &&
                   shown.Contains(Slide + "btnRegister " + button) &&
                   shown.Contains(Slide + "btnRegister/Text \"" + label + "\"");
        }

        /// <summary>
        /// Single throws if the id is missing or duplicated, so a test edits exactly one stored
        /// event.
        /// </summary>
        static JsonObject Course(GameServer.Server server, int id) =>
            server.Store.List("courses").OfType<JsonObject>().Single(c => (int)c["id"] == id);

        /// <summary>
        /// Reads the server's reservations directly, so the check does not depend on what the card
        /// shows.
        /// </summary>
        static bool Registered(GameServer.Server server, int courseId, int userId) =>
            server.Store.List("reservations").OfType<JsonObject>().Any(r => (int)r["courseId"] == courseId && (int)r["userId"] == userId);
    }
}
