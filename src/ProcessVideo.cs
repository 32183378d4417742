using System;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Plays the course video in step with the rider on screen: the video runs while that rider moves
/// and is pulled to the rider's video time when it drifts too far.
/// </summary>
public class ProcessVideo : MonoBehaviour
{
    // Seconds the video may run apart from the rider before it is moved to the rider's time.
    private const float MAX_DRIFT = 1f;

    [SerializeField]
    private VideoPlayer videoPlayer;

    public Action OnLoadVideoSuccess;

    private Player player;
    private bool isLoadNotified;
    private bool isEnded;

    public bool IsPrepared => videoPlayer.isPrepared;

    private void Awake()
    {
        if (videoPlayer == null)
            videoPlayer = GetComponent<VideoPlayer>();
    }

    /// <summary>
    /// url is the stream address, or the downloaded file's path when streamFromUrl is false (the
    /// player takes both as they are).
    /// </summary>
    public void SetupVideo(string url, bool streamFromUrl)
    {
        videoPlayer.url = url;
        isLoadNotified = false;
        isEnded = false;
        videoPlayer.Prepare();
    }

    /// <summary>
    /// The video follows this rider from now on; null leaves it still.
    /// </summary>
    public void TakePlayer(Player player)
    {
        this.player = player;
        if (player == null && videoPlayer.isPlaying)
            videoPlayer.Pause();
    }

    public void CheckVideoTime(float videoTime)
    {
        if (!videoPlayer.isPrepared)
            return;
        if (Math.Abs(videoPlayer.time - videoTime) > MAX_DRIFT)
            videoPlayer.time = videoTime;
    }

    public double GetVideoTime()
    {
        return videoPlayer.time;
    }

    public void OnEndCourse()
    {
        isEnded = true;
        player = null;
        videoPlayer.Pause();
    }

    private void Update()
    {
        if (!videoPlayer.isPrepared)
            return;

        // The load event waits for its first listener, which subscribes once IsPrepared is true.
        if (!isLoadNotified && OnLoadVideoSuccess != null)
        {
            isLoadNotified = true;
            OnLoadVideoSuccess();
        }

        if (isEnded || player == null)
            return;

        bool moving = player.speed > 0 && player.state == "playing";
        if (moving && !videoPlayer.isPlaying)
            videoPlayer.Play();
        else if (!moving && videoPlayer.isPlaying)
            videoPlayer.Pause();
        CheckVideoTime(player.videoTime);
    }
}
