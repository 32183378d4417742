/*
 * Walks the Register scene step by step through the player's text commands (type, click, key,
 * select) and checks the popups, screens and server records each step leads to. AtRegister opens
 * the scene from the title. AtSocialPassword reloads it with the OAuth flags set, so it opens at
 * the password step. Profile fills every later step up to the registration request. Refused runs
 * one action and then dismisses the error popup that action must raise. Mailed codes are read back
 * from server.Store, and the new rider is looked up in its riders list by email.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Sign-up in the Register scene, from the title's register button, through the stand-in game server;
    /// the new rider is signed in after the success popup.</summary>
    [Collection("player")]
    public class RegisterTests
    {
        [Fact]
        public void ANewRiderSignsUpInNineStepsAndIsSignedInAtTheTop()
        {
            using var server = ServerFixture.Start();
            var player = AtRegister();
            player.Execute("type inputEmail new@example.com");
            player.Execute("type inputConfirmEmail new@example.com");
            player.Execute("key Return");
            Assert.True(player.WaitUntil(() => player.Show().Contains("newAccount0_1/inputToken")), player.Show());
            // The code the server recorded as mailed to this address; typing it is what lets the
            // token step move on to the password step.
            player.Execute("type inputToken " + server.Store.MailedCode("new@example.com"));
            player.Execute("click btnNext");
            Assert.True(player.WaitUntil(() => player.Show().Contains("newAccount1/inputPassword")), player.Show());
            Profile(player, "NewRider");
            // The success popup is already up here because Profile ends by waiting for a popup
            // after the register press.
            Assert.Contains("PopupOnlyOK(Clone)/title \"登録に成功しました。\"", player.Show());

            player.Execute("click buttonYes");
            Assert.True(player.WaitUntil(() => SceneManager.GetActiveScene().name == "TopScene"), player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Top/playerName \"NewRider\"")), player.Show());
            // The sign-in after the popup leaves the email stored under USER_ID in PlayerPrefs.
            Assert.Equal("new@example.com", PlayerPrefs.GetString("USER_ID"));
            var rider = server.Store.List("riders").OfType<JsonObject>().Single(r => (string)r["email"] == "new@example.com");
            // Female, 1990-03-07, the third preset icon, and the height and weight left at 165 cm and 65 kg.
            Assert.Equal(("NewRider", 0, "1990-03-07", 2, 165, 65), ((string)rider["nickname"], (int)rider["gender"],
                (string)rider["birthDay"], (int)rider["iconId"], (int)rider["height"], (int)rider["weight"]));
            // Avatar and bike ids of 1: Profile presses next on both lists without choosing, so
            // the first free items are what gets sent.
            Assert.Equal((1, 1), ((int)rider["avatarId"], (int)rider["bicycleId"]));

            // Home reads the new rider's zeroed records.
            player.Execute("click btnRide");
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/homeScreen/TotalRaceCount \"0 Km\"")), player.Show());
        }

        [Fact]
        public void EachStepRefusesItsWrongInputWithItsPopup()
        {
            using var server = ServerFixture.Start();
            var player = AtRegister();
            // An empty form is refused before any format or server check.
            Refused(player, "click btnNext", "すべてのフィールドに入力してください。");
            player.Execute("type inputEmail taken@example.com");
            player.Execute("type inputConfirmEmail other@example.com");
            // Mismatched fields are refused before the address is checked, so the taken address
            // typed here is never sent.
            Refused(player, "click btnNext", StringManager.EMAIL_NOT_MATCH);
            player.Execute("type inputEmail rider1@example");
            player.Execute("type inputConfirmEmail rider1@example");
            // An address whose domain has no dot fails the format check.
            Refused(player, "click btnNext", "メールアドレスの形式が正しくありません");
            // The capitalised form of a seeded address gets the same refusal as the lower-case
            // form tried next.
            player.Execute("type inputEmail Rider1@example.com");
            player.Execute("type inputConfirmEmail Rider1@example.com");
            Refused(player, "click btnNext", "入力されたメールアドレスは既に使用されているか存在しません");
            // A taken address: the server answers its rider's id, and no code is mailed.
            player.Execute("type inputEmail rider1@example.com");
            player.Execute("type inputConfirmEmail rider1@example.com");
            Refused(player, "click btnNext", "入力されたメールアドレスは既に使用されているか存在しません");
            // MailedCode gives null when no code was mailed to the address.
            Assert.Null(server.Store.MailedCode("rider1@example.com"));

            player.Execute("type inputEmail new@example.com");
            player.Execute("type inputConfirmEmail new@example.com");
            player.Execute("click btnNext");
            Assert.True(player.WaitUntil(() => player.Show().Contains("newAccount0_1/inputToken")), player.Show());
            Refused(player, "click btnNext", "すべてのフィールドに入力してください。");
            // Any code other than the mailed one is refused, here a seven-digit guess.
            player.Execute("type inputToken 1234567");
            Refused(player, "click btnNext", "認証コードは無効です。");
            player.Execute("type inputToken " + server.Store.MailedCode("new@example.com"));
            player.Execute("click btnNext");
            Assert.True(player.WaitUntil(() => player.Show().Contains("newAccount1/inputPassword")), player.Show());

            Refused(player, "click btnNext", "すべてのフィールドに入力してください。");
            player.Execute("type inputPassword Abcdef1!");
            player.Execute("type inputConfirmPassword Abcdef1?");
            Refused(player, "click btnNext", StringManager.PASSWORD_NOT_MATCH);
            // Both fields match, but abcdef12 has only lower-case letters and digits, and
            // PASSWORD_INVALID_FORMAT is the popup for it.
            player.Execute("type inputPassword abcdef12");
            player.Execute("type inputConfirmPassword abcdef12");
            Refused(player, "click btnNext", StringManager.PASSWORD_INVALID_FORMAT);
            player.Execute("type inputPassword Abcdef1!");
            player.Execute("type inputConfirmPassword Abcdef1!");
            // Four more presses pass the password, gender, birthday and height-weight steps on
            // their defaults and reach the nickname step. The empty nickname there is refused
            // next.
            for (var step = 2; step < 6; step++) player.Execute("click btnNext");
            Refused(player, "click btnNext", "すべてのフィールドに入力してください。");
            Assert.Contains("newAccount3/inputNickname", player.Show());
        }

        [Fact]
        public void ASocialSignUpStartsAtThePasswordAndSignsInWithTheSocialAddress()
        {
            using var server = ServerFixture.Start();
            // The sign-up opens at the password step with its address taken from
            // RuntimeData.OauthMail, so the address and code steps never show.
            var player = AtSocialPassword();
            Profile(player, "Social");
            Assert.Contains("PopupOnlyOK(Clone)/title \"登録に成功しました。\"", player.Show());

            player.Execute("click buttonYes");
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Top/playerName \"Social\"")), player.Show());
            // This sign-in is checked through USER_EMAIL, where the email sign-up is checked
            // through USER_ID.
            Assert.Equal("social@example.com", PlayerPrefs.GetString("USER_EMAIL"));
        }

        [Fact]
        public void ASecondNextWhileTheAddressIsCheckedDoesNotSkipTheCodeStep()
        {
            using var server = ServerFixture.Start();
            var player = AtRegister();
            player.Execute("type inputEmail new@example.com");
            player.Execute("type inputConfirmEmail new@example.com");
            var next = player.Find("btnNext").GetComponent<UnityEngine.UI.Button>();
            // Two presses in a row, before the address check has answered. The second must not
            // move the flow past the token step once it shows.
            next.Press();
            next.Press();
            Assert.True(player.WaitUntil(() => player.Show().Contains("newAccount0_1/inputToken")), player.Show());
            // A second of waiting gives any extra step time to appear before the screen is checked
            // again.
            player.Execute("wait 1");
            Assert.Contains("newAccount0_1/inputToken", player.Show());
            Assert.DoesNotContain("newAccount1/inputPassword", player.Show());
        }

        [Fact]
        public void AYearWithoutTheChosenDayMovesItToTheMonthsLastDay()
        {
            using var server = ServerFixture.Start();
            var player = AtSocialPassword();
            player.Execute("type inputPassword Abcdef1!");
            player.Execute("type inputConfirmPassword Abcdef1!");
            player.Execute("click btnNext");
            player.Execute("click female");
            player.Execute("click btnNext");
            // 2000-02-29, then 2001, which has no 29 February.
            player.Execute("select dpYear 82");
            player.Execute("select dpMonth 2");
            player.Execute("select dpDay 29");
            // Year options run one per index: 72 gives 1990 in Profile and 82 gives 2000 here, so
            // 83 is 2001.
            player.Execute("select dpYear 83");
            Assert.Contains("newAccount2/dpDay [dropdown 28] \"28\"", player.Show());
            // GetBirthDay reads the clamped day, giving 2001-02-28 rather than a date that does
            // not exist.
            Assert.Equal("2001-02-28", UnityEngine.Object.FindObjectOfType<NewAccount2Screen>().GetBirthDay());
        }

        /// <summary>A social sign-up (its address given by the provider) opened at its password step.</summary>
        static Player AtSocialPassword()
        {
            var player = AtRegister();
            // The OAuth flags are set after the title's register click, and they act only when the
            // scene is loaded again below.
            RuntimeData.isOauthRegister = true;
            RuntimeData.OauthMail = "social@example.com";
            SceneManager.LoadScene("Register");
            Assert.True(player.WaitUntil(() => player.Show().Contains("newAccount1/inputPassword")), player.Show());
            return player;
        }

        static Player AtRegister()
        {
            var player = PlayerFixture.Start(new StringWriter());
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnRegister [button]")), player.Show());
            player.Execute("click btnRegister");
            Assert.Contains("Canvas/Register/newAccount0/inputEmail", player.Show());
            return player;
        }

        /// <summary>From the password step to the sent registration: female, 1990-03-07, the default height and
        /// weight, the nickname with the third preset icon, the first free avatar and bike.</summary>
        static void Profile(Player player, string nickname)
        {
            player.Execute("type inputPassword Abcdef1!");
            player.Execute("type inputConfirmPassword Abcdef1!");
            player.Execute("click btnNext");
            player.Execute("click female");
            player.Execute("click btnNext");
            // Year option 72 is 1990, the birthday the first test reads back from the rider
            // record.
            player.Execute("select dpYear 72");
            player.Execute("select dpMonth 3");
            player.Execute("select dpDay 7");
            player.Execute("click btnNext");
            player.Execute("click btnNext");
            player.Execute("type inputNickname " + nickname);
            // The third UIScrollItem clone is the preset icon that is stored as icon id 2.
            player.Execute("click UIScrollItem(Clone)#3");
            player.Execute("click btnNext");
            // Waits for the avatar items to appear before next is pressed; the bike list is waited
            // for the same way before register.
            Assert.True(player.WaitUntil(() => player.Show().Contains("newAccount4_avatar/list/content/ShirtItemStore(Clone)")), player.Show());
            player.Execute("click btnNext");
            Assert.True(player.WaitUntil(() => player.Show().Contains("newAccount4_bike/list/content/BicycleItemStore(Clone)")), player.Show());
            player.Execute("click btnRegister");
            // Returns as soon as any popup shows, success or error; each caller checks which one
            // it is.
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
        }

        static void Refused(Player player, string action, string message)
        {
            player.Execute(action);
            // Waits for any popup and checks its message. The buttonYes press closes it, so the
            // next action's popup can be told apart from this one.
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            Assert.Contains("PopupOnlyOK(Clone)/message \"" + message + "\"", player.Show());
            player.Execute("click buttonYes");
        }
    }
}
