/*
 * Drives the change-password and profile screens, reached from HomeScene's Menu, by typing into
 * fields and selecting dropdown indexes through the host's player. Each test signs rider 1 in
 * afresh on its own server. Each checks the popup or header the client shows and then user 1's
 * record in the store. Checks made on the screen itself show their popup in the same step, with no
 * wait. Checks that need the server are awaited with WaitUntil.
 */
using Host;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The change-password and profile screens of HomeScene's Menu, through the host's scenes and the
    /// stand-in game server.</summary>
    [Collection("player")]
    public class ProfileTests
    {
        [Fact]
        public void ChangingThePasswordShowsThePopupClearsTheFieldsAndTheServerKeepsIt()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnMenu");
            player.Execute("click menu/btnChangePassword");
            player.Execute("type inputCurrentPassword password1");
            player.Execute("type inputNewPassword Abcdef1!");
            player.Execute("type inputConfirmPassword Abcdef1!");
            player.Execute("click btnChange");

            // The success popup appears only after the server replies, hence the wait.
            Assert.True(player.WaitUntil(() => player.Show().Contains("PopupOnlyOK(Clone)/message \"パスコードを変更に成功しました。\"")), player.Show());
            // The store holds the new password exactly as typed.
            Assert.Equal("Abcdef1!", (string)server.Store.Rider(1)["password"]);
            // buttonYes is the OK popup's only button and closes it.
            player.Execute("click buttonYes");
            player.Execute("click btnMenu");
            player.Execute("click menu/btnChangePassword");
            // On reopening, the screen's fields are empty again.
            Assert.Contains("changePasswordScreen/inputNewPassword [input] \"\"", player.Show());
        }

        [Fact]
        public void TheScreenRefusesBadPasswordsAndTheServerAWrongCurrentOne()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnMenu");
            player.Execute("click menu/btnChangePassword");
            // Each case is checked right after the click, with no wait: the screen refuses these
            // before any request is sent.
            foreach (var (current, next, confirm, message) in new[]
            {
                ("password1", "Abcdef1!", "", "すべてのフィールドに入力してください。"),
                ("password1", "Abcdef1!", "Abcdef1?", "新しいパスワードと確認用新しいパスワードは一致しません。"),
                // All four kinds are needed: no capital letter here.
                ("password1", "abcdef1!", "abcdef1!", "8文字以上16文字以内で、文字の種類(大文字、小文字、数字、記号)を3種類以上含めてください。"),
                ("Abcdef1!", "Abcdef1!", "Abcdef1!", "新しいパスワードを既存のパスワードと同じにすることはできません。"),
            })
            {
                player.Execute("type inputCurrentPassword " + current);
                player.Execute("type inputNewPassword " + next);
                player.Execute("type inputConfirmPassword " + confirm);
                player.Execute("click btnChange");
                Assert.Contains("PopupOnlyOK(Clone)/message \"" + message + "\"", player.Show());
                // The popup is closed each round so that the next round's fields and click are
                // reachable.
                player.Execute("click buttonYes");
            }

            // Only the current password changes. The new and confirm fields still hold Abcdef1!
            // from the last round, so the screen's checks pass and the server judges the current
            // password.
            player.Execute("type inputCurrentPassword Wrong123!");
            player.Execute("click btnChange");
            Assert.True(player.WaitUntil(() => player.Show().Contains("PopupOnlyOK(Clone)/message \"パスコードを変更に失敗しました。\"")), player.Show());
            player.Execute("click buttonYes");
            // No popup is left open, and the player is still on home.
            Assert.DoesNotContain("[popup]", player.Show());
            Assert.Equal("HomeScene", SceneManager.GetActiveScene().name);
            // The refused change leaves the stored password as it was.
            Assert.Equal("password1", (string)server.Store.Rider(1)["password"]);
        }

        [Fact]
        public void EditingTheProfileSavesItAndTheHeaderAndTheModelFollow()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnMenu");
            player.Execute("click menu/btnProfile");
            Assert.Contains("profileScreen/Nickname [input] \"ライダー1\"", player.Show());
            player.Execute("type Nickname ライダーX");
            player.Execute("type PR はじめまして");
            // The stored result below, 1998-05-20, shows the dates these year, month and day
            // indexes pick.
            player.Execute("select year 80");
            player.Execute("select month 5");
            player.Execute("select day 20");
            // Height index 60 is stored as 180.
            player.Execute("select height 60");
            player.Execute("select gender 0");
            player.Execute("type weight 60.5");
            // The third icon row stores iconId 2 and shows icon_03.
            player.Execute("click UIScrollItem(Clone)#3");
            player.Execute("click applyChange");

            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtNickname \"ライダーX\"")), player.Show());
            Assert.Contains("templateScreen/imgIcon [image UserIcon/icon_03]", player.Show());
            // Gender 0 switches the player's model to the non-male one.
            Assert.False(UnityEngine.Object.FindObjectOfType<CustomPlayer>().isModelMale());
            var rider = server.Store.Rider(1);
            Assert.Equal("はじめまして", (string)rider["introduction"]);
            Assert.Equal("1998-05-20", (string)rider["birthDay"]);
            Assert.Equal(180, (int)rider["height"]);
            Assert.Equal(0, (int)rider["gender"]);
            Assert.Equal(60.5, (double)rider["weight"]);
            Assert.Equal(2, (int)rider["iconId"]);
            // The registered nationality, which the screen does not show, is kept.
            Assert.Equal(1, (int)rider["nationalityId"]);
        }

        [Fact]
        public void AFutureBirthDateIsRefusedAndASaveWithoutAPickedIconKeepsTheRidersIcon()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnMenu");
            player.Execute("click menu/btnProfile");
            // The last year of the list is this one, whose 31 December is still to come, but on that day.
            if (System.DateTime.Today.DayOfYear < new System.DateTime(System.DateTime.Today.Year, 12, 31).DayOfYear)
            {
                // The year dropdown ends with the current year.
                var years = player.Find("profileScreen/year").GetComponent<UnityEngine.UI.Dropdown>().options.Count;
                player.Execute("select year " + (years - 1));
                player.Execute("select month 12");
                player.Execute("select day 31");
                player.Execute("click applyChange");
                // The future date is refused on the screen, in the same step, and nothing is sent.
                Assert.Contains("PopupOnlyOK(Clone)/message \"将来の日付は設定できません\"", player.Show());
                player.Execute("click buttonYes");
                // The store keeps the rider's registered birth date.
                Assert.Equal("1990-04-01", (string)server.Store.Rider(1)["birthDay"]);
            }

            // Year index 1 is a past year, so the remaining date passes the future check.
            player.Execute("select year 1");
            player.Execute("type weight 70");
            player.Execute("click applyChange");
            // This save shows no header change to wait on, so the test polls the store until the
            // weight arrives.
            Assert.True(player.WaitUntil(() => (double)server.Store.Rider(1)["weight"] == 70), player.Show());
            // No icon row was clicked, so the rider's iconId stays 1.
            Assert.Equal(1, (int)server.Store.Rider(1)["iconId"]);
        }

        [Fact]
        public void AnEmptyWeightKeepsTheRidersWeightAndTheRestIsSaved()
        {
            using var server = ServerFixture.Start();
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            // The stored weight is read before the edit to compare against after the save.
            var weight = (double)server.Store.Rider(1)["weight"];
            player.Execute("click btnMenu");
            player.Execute("click menu/btnProfile");
            player.Execute("type Nickname ライダーY");
            // "type" with no text leaves the weight field empty.
            player.Execute("type weight");
            player.Execute("click applyChange");

            Assert.True(player.WaitUntil(() => player.Show().Contains("templateScreen/txtNickname \"ライダーY\"")), player.Show());
            Assert.Equal("ライダーY", (string)server.Store.Rider(1)["nickname"]);
            // An empty weight field keeps the stored weight; the nickname on the same save is
            // changed.
            Assert.Equal(weight, (double)server.Store.Rider(1)["weight"]);
        }
    }
}
