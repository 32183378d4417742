/*
 * Switches the play button back to its play image when the Vimeo video reaches its end. Start
 * finds the scene's VimeoPlayer and subscribes Setup to OnPlay. Setup then hooks loopPointReached
 * on the underlying VideoPlayer, and OnDisable removes both handlers.
 */
using UnityEngine;
using Vimeo.Player;
using Vimeo.Controls.Player;
using UnityEngine.Video;

public class VimeoPlayButtonBehavior : MonoBehaviour
{
    #region private

    private VimeoPlayer _vimeoPlayer;

    #endregion

    #region serialize parameter

    [SerializeField] private PlayButton _playButton;

    #endregion

    #region debug method

    private void Start()
    {
        // A VimeoPlayer must exist in the scene at Start; the next line dereferences it.
        _vimeoPlayer = FindObjectOfType<VimeoPlayer>();

        _vimeoPlayer.OnPlay += Setup;
    }

    private void Setup()
    {
        // The controller's videoPlayer is reached only once playback starts, inside the OnPlay
        // handler.
        _vimeoPlayer.controller.videoPlayer.loopPointReached
            += EndReach;
    }

    private void EndReach(VideoPlayer vp)
    {
        _playButton.SetPlayImage();
    }

    private void OnDisable()
    {
        _vimeoPlayer.controller.videoPlayer.loopPointReached
            -= EndReach;

        _vimeoPlayer.OnPlay -= Setup;
    }

    #endregion
}
