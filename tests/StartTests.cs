using System.IO;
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
            // Nothing listens on the settings' port: every request meets a closed port.
            var player = PlayerFixture.Start(new StringWriter());

            Assert.True(player.WaitUntil(() => player.Show().Contains("[popup]")), player.Show());
            var shown = player.Show();
            Assert.Contains("title \"サーバーエラー\"", shown);
            Assert.Contains("message \"サーバーにアクセスできません。\nしばらく時間をおいてからアクセスしてください。\"", shown);

            var title = UnityEngine.Object.FindObjectOfType<StartScreen>();
            player.Execute("click buttonYes");
            Assert.True(title == null, "the old TitleScene is gone");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<StartScreen>());
            Assert.Equal("TitleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
