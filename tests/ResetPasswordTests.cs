/*
 * Drives the title's reset-password panel through its three panels, each moved on by the same
 * SendRequest button: the address, then the code mailed to it, then the new password and its
 * confirmation. AtResetPanel starts the player and opens the panel. Refused runs one action,
 * checks the popup it raises under the password-change title and closes it. Mailed codes and
 * riders' stored passwords are read from server.Store, and one test sets a password there first.
 */
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>A forgotten password on the title: the address, the mailed code, the new password, then the sign-in.</summary>
    [Collection("player")]
    public class ResetPasswordTests
    {
        [Fact]
        public void TheMailedCodeLetsTheRiderSetANewPasswordAndSignInWithIt()
        {
            using var server = ServerFixture.Start();
            var player = AtResetPanel();

            player.Execute("type inputMail rider1@example.com");
            player.Execute("click SendRequest");
            Assert.True(player.WaitUntil(() => player.Show().Contains("panel_1/inputMail")), player.Show());
            // The panel_1 path aims the typing at the code field, which shares the name inputMail
            // with the first panel's address field.
            player.Execute("type panel_1/inputMail " + server.Store.MailedCode("rider1@example.com"));
            player.Execute("click SendRequest");
            Assert.True(player.WaitUntil(() => player.Show().Contains("panel_2/RecoveryMail \"rider1@example.com\"")), player.Show());
            // The button's caption changes once the new-password panel shows.
            Assert.Contains("resetPWPanel/SendRequest/Text \"再発行\"", player.Show());

            player.Execute("type newPW NewPass123");
            player.Execute("type confirmPW NewPass123");
            player.Execute("click SendRequest");
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Top/playerName \"ライダー1\"")), player.Show());
            // The new password is both kept locally for sign-in and written to rider 1's server
            // record.
            Assert.Equal("NewPass123", PlayerPrefs.GetString("USER_PASSWORD"));
            Assert.Equal("NewPass123", (string)server.Store.Rider(1)["password"]);
        }

        [Fact]
        public void RefusedInputsShowTheirPopupAndKeepThePanel()
        {
            using var server = ServerFixture.Start();
            // Rider 2 gets a known password, so a new password equal to it can be refused later.
            server.Store.Rider(2)["password"] = "OldPass123";
            var player = AtResetPanel();

            Refused(player, "click SendRequest", "すべてのフィールドに入力してください。");
            player.Execute("type inputMail rider2@example");
            // The Return key submits the address just as the button does and meets the same format
            // check.
            Refused(player, "key Return", "メールアドレスの形式が正しくありません");
            player.Execute("type inputMail nobody@example.com");
            // A well-formed address that no seeded rider has.
            Refused(player, "click SendRequest", "入力されたメールアドレスは正しくないか存在しません");

            player.Execute("type inputMail rider2@example.com");
            player.Execute("click SendRequest");
            Assert.True(player.WaitUntil(() => player.Show().Contains("panel_1/inputMail")), player.Show());
            player.Execute("type panel_1/inputMail wrong");
            Refused(player, "click SendRequest", "認証コードは無効です。");
            player.Execute("type panel_1/inputMail " + server.Store.MailedCode("rider2@example.com"));
            player.Execute("click SendRequest");
            Assert.True(player.WaitUntil(() => player.Show().Contains("panel_2/newPW")), player.Show());

            player.Execute("type newPW NewPass123");
            player.Execute("type confirmPW NewPass124");
            Refused(player, "click SendRequest", "パスワードと確認用パスワード一致しません。");
            // Both fields match, but lower-case letters and digits alone fail the format rule.
            player.Execute("type newPW newpass124");
            player.Execute("type confirmPW newpass124");
            Refused(player, "click SendRequest", "8文字以上16文字以内で、文字の種類(大文字、小文字、数字、記号)を3種類以上含めてください。");
            // Equal to the password set on rider 2 above, so it is refused as unchanged.
            player.Execute("type newPW OldPass123");
            player.Execute("type confirmPW OldPass123");
            Refused(player, "click SendRequest", "新しいパスワードを既存のパスワードと同じにすることはできません。");
            // A refusal keeps the player on the title scene with the new-password panel still
            // open.
            Assert.Equal("TitleScene", Scene());
            Assert.Contains("panel_2/newPW", player.Show());
        }

        [Fact]
        public void AnAddressWithCapitalsIsAcceptedAndGetsItsCode()
        {
            using var server = ServerFixture.Start();
            var player = AtResetPanel();

            player.Execute("type inputMail Rider1@example.com");
            player.Execute("click SendRequest");
            Assert.True(player.WaitUntil(() => player.Show().Contains("panel_1/inputMail")), player.Show());
            // MailedCode is asked with the lower-case form and finds a code, so the capitalised
            // input reached rider 1.
            Assert.NotNull(server.Store.MailedCode("rider1@example.com"));
        }

        [Fact]
        public void ASecondClickWhileTheAddressIsSentDoesNotSkipTheCodeStep()
        {
            using var server = ServerFixture.Start();
            var player = AtResetPanel();

            player.Execute("type inputMail rider1@example.com");
            var send = player.Find("SendRequest").GetComponent<UnityEngine.UI.Button>();
            // Two presses in a row while the address request is out. The flow must stop at the
            // code panel and not skip on to the new password.
            send.Press();
            send.Press();
            Assert.True(player.WaitUntil(() => player.Show().Contains("panel_1/inputMail")), player.Show());
            player.Execute("wait 1");
            Assert.Contains("panel_1/inputMail", player.Show());
            Assert.DoesNotContain("panel_2/newPW", player.Show());
        }

        static void Refused(Player player, string action, string message)
        {
            player.Execute(action);
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            Assert.Contains("PopupOnlyOK(Clone)/title \"パスワード変更\"", player.Show());
            Assert.Contains("PopupOnlyOK(Clone)/message \"" + message + "\"", player.Show());
            player.Execute("click buttonYes");
            // The popup must be gone after buttonYes before the next input is tried.
            Assert.DoesNotContain("[popup]", player.Show());
        }

        static Player AtResetPanel()
        {
            var player = PlayerFixture.Start(new StringWriter());
            Assert.True(player.WaitUntil(() => player.Show().Contains("Canvas/Title/loginPanel/btnLogin [button]")), player.Show());
            player.Execute("click btnResetPassword");
            return player;
        }

        static string Scene() => SceneManager.GetActiveScene().name;
    }
}
