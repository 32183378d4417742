/*
 * Drives HomeScene's friend and mail screens as a signed-in rider through the host's Player
 * commands. It checks the text that Show returns and the records kept in the started server's
 * store. Every test starts its own server before AtHome, so store edits made in between, such as
 * extra mails, are what the screens load. Waits poll Show until a line appears, and a failing
 * assertion prints the whole shown tree. OpenCard reaches a searched rider's card, and Mail builds
 * a mail record for user 1 in the store's JSON shape.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>Friends and mail in HomeScene: invites, the player search and friend requests, the mailbox, its
    /// pages and the points its mails carry, through the host's scenes and the stand-in game server.</summary>
    [Collection("player")]
    public class SocialTests
    {
        [Fact]
        public void AcceptingRider2sInviteMakesThemFriends()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            // Rider 1 starts with one pending invite, shown as the friend badge's count of 1; once
            // it is answered the badge line disappears altogether.
            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtNumberFriend/count \"1\"")), player.Show());

            player.Execute("click btnMenu");
            player.Execute("click menu/btnFriend");
            player.Execute("click friendScreen/btnInvite");
            // The invite tab lists the invite under its sender's nickname, and the row fills in
            // only after the server answers, hence the wait.
            Assert.True(player.WaitUntil(() => player.Show().Contains("requestList/content/UIItemListFriendMail(Clone)/Nickname \"ライダー2\"")), player.Show());
            player.Execute("click UIItemListFriendMail(Clone)");
            // The invite's mail names its sender; Yes and No answer it.
            Assert.True(player.WaitUntil(() => player.Show().Contains("requestDetail/Sender \"送信者：ライダー2\"")), player.Show());
            // Yes accepts the invite; the next lines check the friend list, the focused friend's
            // name and the stored friendship.
            player.Execute("click requestDetail/btnYes");

            Assert.True(player.WaitUntil(() => player.Show().Contains("friendList/content/UIItemListFriend(Clone)/nickname \"ライダー2\"")), player.Show());
            Assert.Contains("Canvas/friendScreen/FriendName \"ライダー2\"", player.Show());
            // With no invite left pending, the badge line is gone from Show entirely rather than
            // showing a count of 0.
            Assert.True(player.WaitUntil(() => !player.Show().Contains("txtNumberFriend/")), player.Show());
            // The stored friendship keeps the inviting rider 2 as userId and the accepting rider 1
            // as friendId.
            Assert.Contains(server.Store.List("friendships").OfType<JsonObject>(),
                f => (int)f["userId"] == 2 && (int)f["friendId"] == 1);
        }

        [Fact]
        public void SearchFindsRider2AndAnEmptyKeywordIsIgnored()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnMenu");
            player.Execute("click menu/btnFriend");
            player.Execute("click friendScreen/btnSearch");

            // The box is still empty here: half a second later neither a result row nor the
            // no-result text is shown, so the empty keyword starts no search.
            player.Execute("click searchPlayerScreen/btnSearch");
            player.Wait(0.5f);
            Assert.DoesNotContain("playerList/content/", player.Show());
            Assert.DoesNotContain("searchPlayerScreen/NoneText", player.Show());

            // Pressing Return in the box searches just as the search button does.
            player.Execute("type searchBox rider2");
            player.Execute("key Return");
            Assert.True(player.WaitUntil(() => player.Show().Contains("playerList/content/UIItemListPlayer(Clone)/Nickname \"ライダー2\"")), player.Show());
            // Rider 2 is no friend yet: the detail offers a friend request, which the server keeps.
            player.Execute("click UIItemListPlayer(Clone)");
            Assert.True(player.WaitUntil(() => player.Show().Contains("playerDetailScreen/txtNickname \"ライダー2\"")), player.Show());
            player.Execute("click btnSendFriendReq");
            // Noti turning active is the sign that the request went through, and it is polled
            // because the send is asynchronous.
            Assert.True(player.WaitUntil(() => player.Find("playerDetailScreen/Noti").activeSelf), player.Show());
            // The stored request goes from user 1 to receivedId 2 with status 0.
            Assert.Contains(server.Store.List("friendRequests").OfType<JsonObject>(),
                r => (int)r["userId"] == 1 && (int)r["receivedId"] == 2 && (int)r["status"] == 0);
        }

        [Fact]
        public void TheFriendRequestButtonIsHiddenForYourself()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            // Searching one's own keyword opens one's own card.
            OpenCard(player, "rider1", "ライダー1");
            // The button is absent from Show, whereas a disabled button would still be listed with
            // a [button disabled] mark.
            Assert.DoesNotContain("btnSendFriendReq", player.Show());
        }

        [Fact]
        public void ARidersCardShowsTheirIconAndRaces()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            OpenCard(player, "rider2", "ライダー2");
            // Rider 2's card lists a race they rode in its history slots, and the icon is the one
            // stored for rider 2.
            Assert.True(player.WaitUntil(() => player.Show().Contains("HistorySlot(Clone)/txtCourseName \"湖畔スプリントレース\"")), player.Show());
            Assert.Contains("playerDetailScreen/imgIcon [image UserIcon/icon_03]", player.Show());
        }

        [Fact]
        public void TheRidersOwnCardShowsItsTotalsWithADecimalPoint()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider2@example.com", "password2");
            player.Execute("click btnPlayer");
            Assert.True(player.WaitUntil(() => player.Show().Contains("playerDetailScreen/txtNickname \"ライダー2\"")), player.Show());
            // Totals keep two decimals, and the unit follows in a smaller rich-text size.
            Assert.Contains("playerDetailScreen/txtCaloriesValue \"3200.00<size=25> kcal</size>\"", player.Show());
            Assert.Contains("playerDetailScreen/txtDistanceValue \"120.50<size=25> km</size>\"", player.Show());
            // The time tab: 18000000 ms ridden in all are five hours.
            player.Execute("click playerDetailScreen/btnTime");
            // The time total reads as two-digit hours and minutes.
            Assert.Contains("playerDetailScreen/Total \"05:00\"", player.Show());
        }

        /// <summary>Searches the keyword from the friend list and opens the found rider's card.</summary>
        static void OpenCard(Player player, string keyword, string nickname)
        {
            // Unlike the search test, the keyword is typed before the button is pressed, so only
            // one search runs, and it uses that keyword.
            player.Execute("click btnMenu");
            player.Execute("click menu/btnFriend");
            player.Execute("click friendScreen/btnSearch");
            player.Execute("type searchBox " + keyword);
            player.Execute("click searchPlayerScreen/btnSearch");
            // The wait matches the nickname, so the click below lands on a loaded result row and
            // not on an empty list.
            Assert.True(player.WaitUntil(() => player.Show().Contains("UIItemListPlayer(Clone)/Nickname \"" + nickname + "\"")), player.Show());
            player.Execute("click UIItemListPlayer(Clone)");
            Assert.True(player.WaitUntil(() => player.Show().Contains("playerDetailScreen/txtNickname \"" + nickname + "\"")), player.Show());
        }

        [Fact]
        public void ReadingAMailAndReceivingItsPointsOnce()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnMailGroup/btnMail");
            Assert.True(player.WaitUntil(() => player.Show().Contains("mailList/content/UIItemListMail(Clone)/mailName \"ログインボーナス\"")), player.Show());
            // Two mails start unread, and the badge's count drops by one as each is opened.
            Assert.Contains("templateScreen/txtNumberMail/count \"2\"", player.Show());

            // The second row, the login bonus: reading it leaves one unread mail.
            player.Execute("click UIItemListMail(Clone)#2");
            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtNumberMail/count \"1\"")), player.Show());
            Assert.Contains("MailDetail/Title \"ログインボーナス\"", player.Show());
            // Receiving credits the mail's 100 points, so the rider's 1,000 become 1,100, shown
            // with a thousands separator.
            player.Execute("click btnReceivePoint");
            Assert.True(player.WaitUntil(() => player.Show().Contains("MailDetail/NotiPanel/NotiText \"100Pointが受け取りました\"")), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/point \"1,100\"")), player.Show());
            // Once the points are received, the receive button leaves the detail.
            Assert.DoesNotContain("btnReceivePoint", player.Show());

            // Opened again, the mail has no points left to receive.
            player.Execute("click MailDetail/btnClose");
            player.Execute("click UIItemListMail(Clone)#2");
            // The detail opens again at once, so no wait is needed before checking it.
            Assert.True(player.Find("MailDetail").activeSelf);
            Assert.DoesNotContain("btnReceivePoint", player.Show());
            // The rider record in the store holds the same 1100, so the points reached the server
            // and were not only shown.
            Assert.Equal(1100, (int)server.Store.List("riders").OfType<JsonObject>().First(r => (int)r["userId"] == 1)["point"]);
        }

        [Fact]
        public void ReceiveAllClaimsOnlyUnreceivedPointMails()
        {
            using var server = ServerFixture.Start();
            var mails = server.Store.List("mails");
            // A read mail whose 50 points are not received yet, and one whose 70 points already were.
            mails.Add(Mail(50, 1, 50, 1, 0));
            mails.Add(Mail(51, 1, 70, 1, 1));
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnMailGroup/btnMail");
            Assert.True(player.WaitUntil(() => player.Show().Contains("mailList/content/UIItemListMail(Clone)/mailName \"ログインボーナス\"")), player.Show());

            // Receive all adds only unreceived points: mail 50's 50 plus the login bonus's 100
            // make 150, while mail 51's 70 were already received and are left out.
            player.Execute("click btnReceiveAll");
            Assert.True(player.WaitUntil(() => player.Show().Contains("mailScreen/NotiPanel/NotiText \"150Pointが受け取りました\"")), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/point \"1,150\"")), player.Show());
            // Every mail is read then.
            Assert.True(player.WaitUntil(() => !player.Show().Contains("txtNumberMail/")), player.Show());
            // 1,000 + 150 = 1,150, and the store agrees.
            Assert.Equal(1150, (int)server.Store.List("riders").OfType<JsonObject>().First(r => (int)r["userId"] == 1)["point"]);
        }

        [Fact]
        public void ThePageTextCountsFromThePagesOffset()
        {
            using var server = ServerFixture.Start();
            var mails = server.Store.List("mails");
            // These are 31 read mails without points; with the mails the store already holds they
            // make 34, the total in the page text.
            for (var i = 0; i < 31; i++)
                mails.Add(Mail(100 + i, 1, 0, 0, 0));
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnMailGroup/btnMail");
            // A page holds 30 rows, so the first shows rows 1-30 of 34.
            Assert.True(player.WaitUntil(() => player.Show().Contains("mailScreen/PageText \"1-30/34行\"")), player.Show());

            player.Execute("click mailScreen/Next");
            // The second page starts at offset 30 and counts 31-34. Being the last page, its Next
            // button is disabled.
            Assert.True(player.WaitUntil(() => player.Show().Contains("mailScreen/PageText \"31-34/34行\"")), player.Show());
            Assert.Contains("Canvas/mailScreen/Next [button disabled]", player.Show());
            player.Execute("click mailScreen/Prev");
            Assert.True(player.WaitUntil(() => player.Show().Contains("mailScreen/PageText \"1-30/34行\"")), player.Show());
        }

        /// <summary>
        /// Builds a mail for user 1 whose id and mailId are both the given id. The arguments fill
        /// status, then points into pointNumber, point into point and received into
        /// pointReceiptStatus. For example, Mail(51, 1, 70, 1, 1) is a read mail whose 70 points
        /// were already received.
        /// </summary>
        static JsonNode Mail(int id, int status, int points, int point, int received) => JsonNode.Parse(
            "{\"id\":" + id + ",\"userId\":1,\"mailId\":" + id + ",\"senderName\":\"運営事務局\",\"senderIconId\":0,\"title\":\"お知らせ" + id +
            "\",\"content\":\"\",\"status\":" + status + ",\"emailDate\":\"2023-12-01T00:00:00Z\",\"point\":" + point +
            ",\"pointNumber\":" + points + ",\"pointReceiptStatus\":" + received + "}");
    }
}
