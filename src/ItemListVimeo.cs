/*
 * Fills one list row: the title is set at once, while a non-empty thumbnail URL is downloaded and
 * cropped by the shared image manager.
 */
using RBLib.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ItemListVimeo : UIScrollItemBase
{
    [SerializeField]
    private Image Thumbnail;

    public Image imageThumbnail => Thumbnail;
    public Text VideoTitle;

    public void SetupVimeoItem(string thumbnailURL = "", string title = "")
    {
        Debug.Log(thumbnailURL);
        if (!string.IsNullOrEmpty(thumbnailURL))
        {
            // The sprite is assigned in the callback, when the download completes.
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(thumbnailURL, (imgSprite, param) =>
            {
                Thumbnail.sprite = imgSprite;
            }, new[] { (object)ImageAction.CROP, 320, 180 });
        }

        VideoTitle.text = title;
    }

}
