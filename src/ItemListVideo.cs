/*
 * Fills one video row of a scroll list: the thumbnail loads from its URL when one is given, the
 * title and overview share the text separated by a blank line, and the live logo follows isLive.
 */
using jp.co.galvivio.Application.VideoCall;
using static Networking.Api;
using UnityEngine;
using UnityEngine.UI;
using DataOffLine;

public class ItemListVideo : UIScrollItemBase
{
    [SerializeField]
    private Image VideoThumbnail;

    [SerializeField]
    private Text VideoTitle;

    [SerializeField]
    private GameObject LiveLogo;

    public void SetupVideoInfo(string title, string overview, string thumbnailURL, bool isLive)
    {
        if (!string.IsNullOrEmpty(thumbnailURL))
        {
            VideoThumbnail.GetComponent<LoadOnlineImageToCanvas>().SetImage(thumbnailURL);
        }

        VideoTitle.text = title + "\n\n" + overview;
        LiveLogo.SetActive(isLive);
    }
}
