/*
 * Checks a downloaded video and shows the result no sooner than two seconds after the check
 * starts. ShowPopup stores the callbacks, resets the flags, shows the waiting panel and calls
 * StartCheckVideo, which starts a two-second timer and the check on checkVideoObject. A result
 * that arrives before the timer fires is only recorded in a flag, and the timer applies it. A
 * result that arrives later is shown at once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CheckingVideoUI : MonoBehaviour
{
    [SerializeField]
    private AVProVideoCheckEncode checkVideoObject;
    [SerializeField]
    private Button buttonClose;
    [SerializeField]
    private Text textMessage;
    [SerializeField]
    private GameObject popupWaitCheck;
    
    [Header("Popup Error")]
    [SerializeField]
    private GameObject popupError;

    [SerializeField]
    private Button buttonErrorYes;

    private string videoPath;

    /// <summary>
    /// Each exit path invokes one of these and then clears both, so pressing a button again
    /// triggers nothing until ShowPopup stores new ones.
    /// </summary>
    private Action _onVideoError;
    private Action _onVideoReady;

    private const string strDowloadSuccess = "コースのダウンロードに成功しました";
    private const string strWaitToCheck = "ダウンロードしたコースを確認しています";

    private bool _isCheckVideoError;
    private bool _isCheckVideoDone;
    private bool _overTimeWait;

    private Coroutine _waitToShowVideoErrorPopUpCoroutine;

    private void Start()
    {
        if(buttonErrorYes != null)
            buttonErrorYes.onClick.AddListener(OnError);

        if (buttonClose != null)
        {
            buttonClose.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
                _onVideoReady?.Invoke();
                _onVideoReady = null;
                _onVideoError = null;
            });
        }
    }

    public void ShowPopup(string dowloadfilePath, Action OnVideoError = null, Action OnVideoReady = null)
    {
        this.videoPath = dowloadfilePath;
        this._onVideoError = OnVideoError;
        this._onVideoReady = OnVideoReady;
        // Only ShowPopup resets these flags. Calling StartCheckVideo again on its own keeps
        // _overTimeWait set, so its results show at once.
        _isCheckVideoError = false;
        _isCheckVideoDone = false;
        _overTimeWait = false;
        
        gameObject.SetActive(true);
        popupError.gameObject.SetActive(false);
        popupWaitCheck.gameObject.SetActive(true);
        
        // The close button stays hidden until VideoReady, so the panel cannot be dismissed while
        // the check is pending or after an error.
        buttonClose.gameObject.SetActive(false);

        textMessage.text = strWaitToCheck;
        
        textMessage.transform.localPosition = Vector3.zero;
        
        StartCheckVideo();
    }

    public void StartCheckVideo()
    {
        if (_waitToShowVideoErrorPopUpCoroutine != null)
        {
            StopCoroutine(_waitToShowVideoErrorPopUpCoroutine);
            _waitToShowVideoErrorPopUpCoroutine = null;
        }

        // Any earlier timer is stopped first. Example: a success at 0.5 s only sets
        // _isCheckVideoDone, and the timer shows it at 2 s; a success at 3 s calls VideoReady
        // directly.
        _waitToShowVideoErrorPopUpCoroutine = StartCoroutine(WaitToShowVideoErrorPopUp());
        
        checkVideoObject.StartCheckVideo(videoPath, () =>
        {
            if (_overTimeWait)
            {
                VideoError();
                return;
            }
            _isCheckVideoError = true;
        }, () =>
        {
            if (_overTimeWait)
            {
                VideoReady();
                return;
            }
            
            _isCheckVideoDone = true;
        });
    }


    private void VideoReady()
    {
        textMessage.text = strDowloadSuccess;
        textMessage.transform.localPosition = Vector3.up * 34;
        
        buttonClose.gameObject.SetActive(true);
    }

    private void VideoError()
    {
        popupWaitCheck.gameObject.SetActive(false);
        popupError.gameObject.SetActive(true);
    }


    private void OnError()
    {
        // The error callback runs before the panel is hidden, the opposite order to the close
        // button.
        _onVideoError?.Invoke();
        gameObject.SetActive(false);
        this._onVideoReady = null;
        this._onVideoError = null;
    }

    IEnumerator WaitToShowVideoErrorPopUp()
    {
        yield return new WaitForSeconds(2f);
        Debug.Log("!!--- OVER TIME Wait --------------------------------------------------");
        _overTimeWait = true;
        
        // If neither flag is set yet, nothing is shown here, and the check callback shows the
        // result when it arrives.
        if (_isCheckVideoDone)
        {
            VideoReady();
        }
        else if(_isCheckVideoError)
        {
            VideoError();
        }
    }
}
