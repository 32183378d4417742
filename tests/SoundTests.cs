/*
 * Checks the music sync after sign-in: files in the Music folder under persistentDataPath are
 * compared with the server's track list. Missing tracks are fetched after the update popup is
 * confirmed, files not on the list are removed, and SoundManager's music source then plays the
 * title track. Each test seeds the folder before signing in.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The server's music playlist (SoundManager in TopScene, UpdateSound's download popup), through the host's
    /// scenes and the stand-in game server, which lists tracks 1 and 2; the title image plays track 1.</summary>
    [Collection("player")]
    public class SoundTests
    {
        [Fact]
        public void MissingTracksAreDownloadedAfterAskingStaleOnesDeletedAndTheTitlePlaylistPlays()
        {
            using var server = ServerFixture.Start();
            var player = PlayerFixture.Start(new StringWriter());
            var music = Path.Combine(Application.persistentDataPath, "Music");
            Directory.CreateDirectory(music);
            // Track 1 is already present at 44100 bytes; the same length after the update shows it
            // was kept and not fetched again.
            File.WriteAllBytes(Path.Combine(music, "1.mp3"), new byte[44100]);
            // Track 9 is not on the server's list, so the sync must delete it.
            File.WriteAllBytes(Path.Combine(music, "9.mp3"), new byte[10]);
            HomeTests.SignIn(player, "rider1@example.com", "password1");

            // When the popup shows, track 9 is already gone but track 2 is not yet written:
            // deleting happens without asking, downloading only after the click.
            Assert.True(player.WaitUntil(() => player.Show().Contains("updateSound/container/btnUpdate [button]")), player.Show());
            Assert.False(File.Exists(Path.Combine(music, "9.mp3")));
            Assert.False(File.Exists(Path.Combine(music, "2.mp3")));
            player.Execute("click btnUpdate");
            Assert.True(player.WaitUntil(() => player.Show().Contains("updateSound/downloadPanel/txtProgress \"100%\"")), player.Show());
            Assert.True(player.WaitUntil(() => !player.Show().Contains("updateSound/downloadPanel")), player.Show());
            // 88200 bytes is what the server serves for track 2, twice the seeded size of track 1.
            Assert.Equal(88200, new FileInfo(Path.Combine(music, "2.mp3")).Length);
            Assert.Equal(44100, new FileInfo(Path.Combine(music, "1.mp3")).Length);

            // The title image's track, loaded from its file (one second), plays and is played again when it ends.
            var source = SoundManager.Instance.MusicSource;
            Assert.True(player.WaitUntil(() => source.isPlaying && source.clip != null && source.clip.name == "1"));
            Assert.Equal(1f, source.clip.length);
            // 1.2 seconds is past the end of the one-second clip, so still playing clip 1 with
            // time under 1 shows it started over.
            player.Execute("wait 1.2");
            Assert.True(source.isPlaying && source.clip.name == "1" && source.time < 1f);
        }

        [Fact]
        public void WithEveryTrackSavedNothingIsAskedAndThePlaylistPlays()
        {
            using var server = ServerFixture.Start();
            var player = PlayerFixture.Start(new StringWriter());
            var music = Path.Combine(Application.persistentDataPath, "Music");
            Directory.CreateDirectory(music);
            // Both listed tracks are present, so nothing is missing or stale and no popup should
            // appear.
            foreach (var id in new[] { 1, 2 }) File.WriteAllBytes(Path.Combine(music, id + ".mp3"), new byte[44100]);
            HomeTests.SignIn(player, "rider1@example.com", "password1");

            var source = SoundManager.Instance.MusicSource;
            Assert.True(player.WaitUntil(() => source.isPlaying && source.clip != null && source.clip.name == "1"));
            // Read after playback has started, by which point the popup would already be showing
            // if the sync had asked.
            Assert.DoesNotContain("updateSound/container", player.Show());
        }
    }
}
