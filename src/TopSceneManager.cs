/*
 * Requests the Vimeo video list on start and sets IsVideoLoaded once the controller's manager
 * reports data through OnGotData. The flag is never reset, and GetVimeoVideos requests the list
 * again.
 */
using UnityEngine;
using UnityEngine.Video;
public class TopSceneManager : SingletonMonoBehaviour<TopSceneManager> {
    bool _isVideoLoaded = false;
    [SerializeField] VimeoVideoController VimeoController;

    public bool IsVideoLoaded => _isVideoLoaded;

    void Start()
    {
        VimeoController.GetVideos();
        VimeoController.manager.OnGotData = () =>
       {
           if (!_isVideoLoaded)
           {
               _isVideoLoaded = true;
           }
            Debug.Log("TOPSCENE GOT VIMEO");
       };
    }
    public void GetVimeoVideos()
    {
        VimeoController.GetVideos();
    }

    }
