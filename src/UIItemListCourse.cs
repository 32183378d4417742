/*
 * A course row in a scroll list that shows the course name, a time tag, a start time and a
 * highlight when registered, and swaps its button sprite on selection. The thumbnail and avatar
 * load from the addresses set on the row. Each load returns a task that completes once the
 * download callback has run, so callers can await both.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class UIItemListCourse : UIScrollItemBase
{
    [SerializeField] private Text             text;
    [SerializeField] private Text             tagTime;
    [SerializeField] private Sprite imageNormal;
    [SerializeField] private GameObject highlighter;
    public Text Time;
    public Text startTime;
    /// <summary>
    /// Empty rather than null when the text component is missing or holds null.
    /// </summary>
    public string CourseName => text?.text ?? string.Empty;
    [SerializeField] private Image thumbnail;
    [SerializeField] private Image avatar;
    // Set with the row's course: its thumbnail and, for a share ride, the host's icon.
    public string ThumbnailUrl;
    public string AvatarUrl;

    public Task LoadAvatar()
    {
        return LoadImage(AvatarUrl, avatar);
    }

    public Task LoadThumbanil()
    {
        return LoadImage(ThumbnailUrl, thumbnail);
    }

    /// <summary>
    /// Completes when the image is shown; with no address there is nothing to wait for.
    /// </summary>
    private Task LoadImage(string url, Image target)
    {
        if (string.IsNullOrEmpty(url))
            return Task.CompletedTask;
        // Turns the callback-based download into a Task. TrySetResult keeps a repeated callback
        // from throwing.
        var done = new TaskCompletionSource<bool>();
        SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(url, (imgSprite, param) =>
        {
            // The task still completes when no sprite arrives or the target image has been
            // destroyed.
            if (target != null && imgSprite != null)
            {
                target.sprite = imgSprite;
            }
            done.TrySetResult(true);
        }, ImageAction.CROP, 256, 256, CacheType.Temp);
        return done.Task;
    }

    public void SetText(string textStr)
    {
        text.text = textStr;
    }

    public void SetHighlighter(bool isRegisted)
    {
        if (isRegisted)
        {
            highlighter.SetActive(true);
        }
        else
        {
            highlighter.SetActive(false);
        }
    }

    public void HideTag()
    {
        // Hides the tag's parent object, not only its text.
        this.tagTime.transform.parent.gameObject.SetActive(false);
    }

    public void SetTag(string textStr)
    {
        tagTime.text = textStr;
    }

    public void SetTime(string textStr)
    {
        startTime.text = textStr;
    }

    public override void UnSelect()
    {
        btnClick.image.sprite = imageNormal;
    }

    public override void Select()
    {
        btnClick.image.sprite = btnClick.spriteState.highlightedSprite;
    }
}
