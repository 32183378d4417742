using System;
using System.IO;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>The start of the program, through the host's TitleScene.</summary>
    [Collection("player")]
    public class StartTests
    {
        [Fact]
        public void WithNoServerTheConnectionPopupLeadsBackToTheTitle()
        {
            var output = new StringWriter();
            var player = PlayerFixture.Start(output, serverPort: PlayerFixture.FreePort());

            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            var shown = player.Show();
            Assert.Contains("\"サーバーエラー\"", shown);
            Assert.Contains("サーバーにアクセスできません。", shown);

            player.Execute("click buttonYes");
            Assert.DoesNotContain("[popup]", player.Show());
            Assert.Equal("TitleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // The reloaded title asks the server again and meets the same popup.
            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
        }
    }
}
