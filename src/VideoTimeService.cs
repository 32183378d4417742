/*
 * Supplies the Vimeo player's playback position to FamousPlaceViewModel, returning 0 when no
 * player is found.
 */
using UnityEngine;
using Vimeo.Player;

public class VideoTimeService : MonoBehaviour, FamousPlaceViewModel.IVideoTimeService
{
    [SerializeField]
    private VimeoPlayer _videoPlayer;

    /// <summary>
    /// Runs in the editor on every inspector change and replaces the field with the first
    /// VimeoPlayer in the scene.
    /// </summary>
    private void OnValidate()
    {
        this._videoPlayer = FindObjectOfType<VimeoPlayer>();
    }

    private void Awake()
    {
        if (this._videoPlayer == null)
        {
            this._videoPlayer = FindObjectOfType<VimeoPlayer>();
        }
    }


    public float GetTime()
    {
        if (this._videoPlayer != null)
        {
            return (float)this._videoPlayer.GetPlaytime();
        }
        return 0f;
    }
}
