/*
 * Renders one ranking row in a scroll list through two Load overloads. The PlayerRankLevel
 * overload fills rank, score and name, swapping sprites only when they are given. The PlayerScore
 * overload also highlights the local user's row and loads the avatar from its URL or from built-in
 * icons. It fills a placeholder row when the score is null. Setter methods change the avatar, rank
 * badge and index badge afterward.
 */
using RBLib;
using UnityEngine;
using UnityEngine.UI;

public class RankingItem : UIScrollItemBase
{
    [SerializeField] private Text   txtRank;
    [SerializeField] private Text   txtName;
    [SerializeField] private Image  imgAvatar;
    [SerializeField] private Image  rankImage;
    [SerializeField] private Text   txtScore;
    [SerializeField] private Image  rankIndexImage;
    [SerializeField] private Image  imgBackground;
    [SerializeField] private Sprite unSelect;
    [SerializeField] private Sprite Select;

    /// <summary>
    /// Exposes the current avatar so callers can reuse a sprite that is already loaded.
    /// </summary>
    public Sprite AvatarSprite => imgAvatar.sprite;

    public void Load(string name, PlayerRankLevel playerRank, Sprite avatar = null, Sprite rankSprite = null)
    {
        // Without rank data, the rank label is hidden and the score is blanked, but the avatar and
        // rank sprites are left as they were.
        if (playerRank == null)
        {
            txtRank.text = "";
            txtRank.transform.gameObject.SetActive(false);
            txtName.text = name;
            txtScore.text = "";
        }
        else
        {
            // A position of 0 is shown as "-".
            txtRank.text = playerRank.Position == 0 ? "-" : playerRank.Position.ToString();
            // "#,##0" groups thousands and shows no decimals, so 1234567 becomes "1,234,567".
            txtScore.text = playerRank.score.ToString("#,##0");
            txtName.text = name;

            if (avatar != null && imgAvatar != null)
                imgAvatar.sprite = avatar;
        
            if(rankSprite != null && rankImage != null)
                rankImage.sprite = rankSprite;
        }
    }

    public void Load(PlayerScore rankingData, Sprite rankSprite)
    {
        if (rankingData != null)
        {
            // SetMode(true) gives the normal style to other players; the local user's own row gets
            // the highlighted style.
            SetMode(rankingData.playerId != RuntimeData.user.info.userId);
            //load txt
            txtRank.text = rankingData.position.ToString();
            txtScore.text = rankingData.score.ToString("#,##0");
            txtName.text = MyUtils.TruncateText(rankingData.player.nickname , 18, true);
            //load image
            if (imgAvatar != null)
            {
                if (!string.IsNullOrEmpty(rankingData.player.iconUrl))
                {
                    // The download is asynchronous, so the callback re-checks imgAvatar in case
                    // the row is destroyed first; a null icon keeps the current sprite.
                    SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(rankingData.player.iconUrl, (icon, @params) =>
                    {
                        if (icon != null)
                        {
                            if (imgAvatar != null)
                                imgAvatar.sprite = icon;
                        }
                    }, ImageAction.CROP, 160, 160, CacheType.None);
                }
                else
                {
                    // An iconId past the end of the list falls back to icon 0; with 5 icons,
                    // iconId 7 shows icon 0.
                    imgAvatar.sprite = AssetModels.Instance.UserIconList[rankingData.player.iconId >= AssetModels.Instance.UserIconList.Count ? 0 : rankingData.player.iconId];
                }
            }

            if (rankImage != null)
                rankImage.sprite = rankSprite;

            if (rankIndexImage != null)
                rankIndexImage.gameObject.SetActive(false);
        }
        else
        {
            // A null score produces a placeholder row: dashes for rank and score, a fixed name,
            // the first built-in icon and a badge shown only if one is given.
            if (rankSprite != null)
            {
                rankImage.sprite = rankSprite;
                rankImage.gameObject.SetActive(true);
            }
            else
            {
                rankImage.gameObject.SetActive(false);
            }
            
            txtRank.text = "-";
            txtScore.text = "-";
            txtName.text = "該当者なし";
            imgAvatar.sprite = AssetModels.Instance.UserIconList[0];

            if (rankIndexImage != null)
                rankIndexImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Normal rows use a red rank label on a grey unselected background; the highlighted row
    /// inverts this with white text on red.
    /// </summary>
    void SetMode(bool isNornal = true)
    {
        if (isNornal)
        {
            txtRank.color = OnlineMapsUtils.HexToColor("FF615B");
            imgBackground.sprite = unSelect;
            imgBackground.color = OnlineMapsUtils.HexToColor("A1A1A1");
        }
        else
        {
            txtRank.color = Color.white;
            imgBackground.sprite = Select;
            imgBackground.color = OnlineMapsUtils.HexToColor("FF615B");
        }
    }

    public void SetAvatar(Sprite avatar)
    {
        if (avatar != null && imgAvatar != null)
            imgAvatar.sprite = avatar;
    }

    public void SetRankImage(Sprite rankSprite)
    {
        // A null sprite hides the badge rather than leaving the previous sprite visible.
        if (rankSprite != null)
        {
            rankImage.sprite = rankSprite;
            rankImage.SetActive(true);
        }
        else
        {
            rankImage.SetActive(false);
        }
    }
    
    public void SetRankIndex(Sprite rankIndexSprite)
    {
        // The index badge is shown with a sprite and hidden with null; if the image is not
        // assigned, nothing happens.
        if (rankIndexSprite != null && rankIndexImage != null)
        {
            rankIndexImage.sprite = rankIndexSprite;
            rankIndexImage.gameObject.SetActive(true);
        }

        if (rankIndexSprite == null && rankIndexImage != null)
        {
            rankIndexImage.SetActive(false);
        }
    }
}
