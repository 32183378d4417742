/*
 * A scroll list row for a downloadable video: it shows a quality or type label and a size, and
 * swaps its background between normal and highlighted sprites. Toggle changes are forwarded to the
 * base item's selection callbacks and to its own OnToggleValueChanged event. The size can be given
 * directly or fetched from the Content-Length of a HEAD request.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UniRx.Async;
using UnityEngine.Video;
public class UIItemDownload : UIScrollItemBase
{
    [SerializeField] private Text text;
    [SerializeField] private Image icon;
    [SerializeField] private Image bg;
    [SerializeField] private Sprite imageNormal;
    [SerializeField] private Sprite imageHigh;
    [SerializeField] private Toggle toggle;
    [SerializeField] private Text typeVid;
    [SerializeField] private Text sizeVid;
    public event Action<bool> OnToggleValueChanged;
    protected override void Start()
    {
        base.Start();
        if (toggle)
        {
            // Turning the toggle on reports this row's index through OnClickItem, and turning it
            // off reports it through OnUnSelectItem. Both then pass the row to OnScrolltemClick,
            // before the second listener raises OnToggleValueChanged.
            toggle.onValueChanged.AddListener(on =>
            {
                if (on)
                {
                    OnClickItem?.Invoke(myIndex);
                }
                else
                {
                    OnUnSelectItem?.Invoke(myIndex);
                }
                OnScrolltemClick?.Invoke(this);
            });
            toggle.onValueChanged.AddListener(OnToggleValueChangeListener);

        }

    }


    public void SetText(string videoPath, int VideoRes)
    {
        typeVid.text = videoPath;
        sizeVid.text = VideoRes.ToString();
    }

    public void SetText(string videoPath, string quality, int VideoRes)
    {
        // The size arrives later, when the HEAD request finishes, so sizeVid keeps its old text
        // until then.
        GetFileSize(videoPath, VideoRes).Forget();
        typeVid.text = quality;
    }

    public void SetIcon(Sprite image)
    {
        if (icon)
        {
            icon.sprite = image;
        }
    }

    public override void UnSelect()
    {
        if (bg)
        {
            bg.sprite = imageNormal;
        }
        if (toggle)
        {
            // Switching an on toggle off fires its listeners, so UnSelect also raises
            // OnUnSelectItem and OnToggleValueChanged(false).
            toggle.isOn = false;
        }
    }
    public override void Select()
    {
        if (bg)
        {
            bg.sprite = imageHigh;
        }
    }

    void OnToggleValueChangeListener(bool value)
    {
        OnToggleValueChanged?.Invoke(value);
    }

    async UniTask GetFileSize(string URL, int VideoRes)
    {
        var _request = UnityWebRequest.Head(URL);
        await _request.SendWebRequest();
        var length = _request.GetResponseHeader("Content-Length");
        if (_request.result == UnityWebRequest.Result.ProtocolError || _request.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.Log("Error While Getting Length: " + _request.error);
            var size = MyUtils.FormatBytes(0f);
            sizeVid.text = size;
        }
        else
        {
            var size = MyUtils.FormatBytes(Convert.ToDouble(length));
            sizeVid.text = size;
        }

    }
    private void OnDisable()
    {
        toggle.isOn = false;
    }



}
