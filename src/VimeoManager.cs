using System;
using UnityEngine.Video;
using Vimeo.Player;

/// <summary>
/// The Vimeo player as the app extends it: it says when the archive list has arrived (OnGotData)
/// and plays a video given by its vimeo.com address once the video is prepared.
/// </summary>
public class VimeoManager : VimeoPlayer
{
    public Action OnGotData;

    public void LoadVideo(string url)
    {
        var videoPlayer = controller.videoPlayer;
        videoPlayer.prepareCompleted -= OnPrepared;
        videoPlayer.prepareCompleted += OnPrepared;
        videoPlayer.url = url;
        videoPlayer.Prepare();
    }

    private void OnPrepared(VideoPlayer source)
    {
        source.prepareCompleted -= OnPrepared;
        Play();
    }
}
