using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Downloading a course video (DownloadScreen) from a course map: the share-ride list of rider2, whose first
    /// ride is on course 2 (videos of 1080p, 1500000 bytes, and 720p, 600000 bytes, sent at a steady pace).</summary>
    [Collection("player")]
    public class DownloadTests
    {
        [Fact]
        public void AChosenResolutionIsDownloadedWithItsProgressAndSavedUnderTheCourse()
        {
            using var server = ServerFixture.Start();
            var player = AtDownloadScreen();
            Assert.Contains("downloadScreen(Clone)/textName \"山岳コース\"", player.Show());
            // The map's course image (1920x1080 on the server) is cropped to the size its caller asks (CROP, 580x370).
            var overview = player.Find("freerideScreen/overviewImage").GetComponent<UnityEngine.UI.Image>();
            Assert.True(player.WaitUntil(() => overview.sprite != null && overview.sprite.texture.width == 580));
            Assert.Equal(370, overview.sprite.texture.height);
            Assert.True(player.WaitUntil(() => player.Show().Contains("DownloadItem(Clone)/sizeVid \"585.94 KB\"")), player.Show());
            Assert.Contains("DownloadItem(Clone)/sizeVid \"1.43 MB\"", player.Show());

            // No row is on: the button refuses.
            player.Execute("click downloadScreen(Clone)/btnDownload");
            Assert.DoesNotContain("downloadScreen(Clone)/view/", player.Show());

            player.Execute("click DownloadItem(Clone)/toggle#2");
            player.Execute("click downloadScreen(Clone)/btnDownload");
            Assert.Matches("view/percentText \"[1-9][0-9]%\"", player.Show());
            Assert.True(player.WaitUntil(() => player.Show().Contains("view/percentText \"100%\"")), player.Show());
            Assert.True(player.WaitUntil(() => File.Exists(Video("2"))));
            Assert.Equal(600000, new FileInfo(Video("2")).Length);
            Assert.False(File.Exists(Video("downloading")));
            Assert.Contains("view/btnBack/Text \"完了\"", player.Show());
        }

        [Fact]
        public void BackCancelsADownloadAndDeletesThePartialFile()
        {
            using var server = ServerFixture.Start();
            var player = AtDownloadScreen();
            player.Execute("click DownloadItem(Clone)/toggle#1");
            player.Execute("click downloadScreen(Clone)/btnDownload");
            Assert.Contains("view/btnBack/Text \"キャンセル\"", player.Show());
            player.Execute("click view/btnBack");
            player.Execute("wait 2");
            Assert.DoesNotContain("downloadScreen(Clone)/view/", player.Show());
            // The data folder had no Courses/Videos/ before this first download: the button is offered again.
            Assert.Contains("downloadScreen(Clone)/btnDownload [button]", player.Show());
            Assert.False(File.Exists(Video("downloading")));
            Assert.False(File.Exists(Video("2")));
        }

        static string Video(string name) => string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, name);

        static Host.Player AtDownloadScreen()
        {
            var player = HomeTests.AtHome("rider2@example.com", "password2");
            player.Execute("click btnFreeRideMode");
            Assert.True(player.WaitUntil(() => player.Show().Contains("freerideScreen/textName \"山岳コース\"")), player.Show());
            player.Execute("click freerideScreen/btnDownload");
            Assert.Contains("downloadScreen(Clone)/btnDownload [button disabled]", player.Show());
            return player;
        }
    }
}
