/*
 * A ranked ghost row. It fills in the name, time, avatar and position number from a ResultGame, a
 * GhostInfo or a PlayerRecord, and shows selection through the button sprite, number background,
 * number color and a focus icon. The avatar is downloaded when an icon address is given; otherwise
 * it comes from UserIconList, where ids past the end fall back to index 0. The overloads that take
 * onLoaded share LoadAvatar and signal when the avatar is in place; the older overloads do not.
 * The number shown is myIndex plus one, so myIndex has to be set before any SetGhostData call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIItemListGhost : UIScrollItemBase
{
    [SerializeField] private Text    txtName;
    [SerializeField] private Text    txtTime;
    [SerializeField] private Image   avatar;
    [SerializeField] private Image NumberBackground;
    [SerializeField] private Sprite NormalNumberBackground;
    [SerializeField] private Sprite FocusingNumberBackground;
    
    [SerializeField] private Color NormalNumberColor = Color.white;
    [SerializeField] private Color FocusingNumberColor = Color.black;
    [SerializeField] private Text NumberText;
    [SerializeField] private Image FocusingIcon;
    [SerializeField] private Image RankImage;
    [SerializeField] private GameObject VIPStar;
    public           string  Name         => txtName.text;
    public           string  Time         => txtTime.text;
    public           Sprite  AvatarSprite => avatar.sprite;
    /// <summary>
    /// Kept in step by Select and UnSelect so callers can read the row's current state.
    /// </summary>
    public bool IsSelected { get; set; }

    public void SetGhostData(ResultGame ghost)
    {
        // The time is in milliseconds. The cast applies before the division, so 65432.7 becomes
        // 65432 and then 65 whole seconds. A null result shows as empty.
        this.txtTime.text = MyUtils.ConvertSecoundToTime((int) ghost.time / 1000, true) ?? "";
        this.txtName.text = ghost.playerName;
        if (ghost.iconUrl != null && ghost.iconUrl != "")
        {
        SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(ghost.iconUrl, (imgSprite, param) =>
        {
            if (this.avatar != null && imgSprite != null)
            {
                this.avatar.sprite = imgSprite;
            }
        }, ImageAction.CROP, 64, 64, CacheType.Temp);
        }
        else
        {
            // Ids at or past the list's count fall back to icon 0; for example, with 10 icons, id
            // 12 shows icon 0.
            this.avatar.sprite = AssetModels.Instance.UserIconList[(ghost.iconId >= AssetModels.Instance.UserIconList.Count) ? 0: ghost.iconId];
        }

        // A myIndex of 0 is shown as 1.
        this.NumberText.text = (this.myIndex + 1).ToString();
    }


    public void SetGhostData(GhostInfo ghost)
    {
        // The same millisecond-to-second conversion as the ResultGame overload.
        this.txtTime.text = MyUtils.ConvertSecoundToTime(ghost.time / 1000, true) ?? "";
        this.txtName.text = ghost.displayName;
        if (ghost.iconUrl != null && ghost.iconUrl != "")
        {
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(ghost.iconUrl, (imgSprite, param) =>
            {
                if (this.avatar != null && imgSprite != null)
                {
                    this.avatar.sprite = imgSprite;
                }
            }, ImageAction.CROP, 64, 64, CacheType.Temp);
        }
        else
        {
            this.avatar.sprite = AssetModels.Instance.UserIconList[(ghost.iconId >= AssetModels.Instance.UserIconList.Count) ? 0: ghost.iconId];
        }
        this.NumberText.text = (this.myIndex + 1).ToString();
    }

    public override void UnSelect()
    {
        // An unselected row shows the button's disabled sprite, not a separate normal sprite.
        btnClick.image.sprite = btnClick.spriteState.disabledSprite;
        // Each style piece is checked for null, so a row that lacks some of them only updates the
        // ones it has.
        if (this.NumberBackground != null && this.NormalNumberBackground != null)
        {
            this.NumberBackground.sprite = this.NormalNumberBackground;   
        }

        if (this.NumberText != null)
        {
            this.NumberText.color = this.NormalNumberColor;
        }

        if (this.FocusingIcon != null)
        {
            this.FocusingIcon.gameObject.SetActive(false);
        }

        IsSelected = false;
    }

    public override void Select()
    {
        btnClick.image.sprite = btnClick.spriteState.highlightedSprite;
        
        if (this.NumberBackground != null && this.FocusingNumberBackground != null)
        {
            this.NumberBackground.sprite = this.FocusingNumberBackground;
        }
        if (this.NumberText != null)
        {
            this.NumberText.color = this.FocusingNumberColor;
        }

        if (this.FocusingIcon != null)
        {
            this.FocusingIcon.gameObject.SetActive(true);
        }

        this.IsSelected = true;
    }

    /// <summary>
    /// Same as SetGhostData(ResultGame), with onLoaded called once the avatar is in place. Whether
    /// the list has a priority ghost shows through SetVIPStar, which the caller sets next.
    /// </summary>
    public void SetGhostData(ResultGame ghost, bool hasPriorityGhost, Action onLoaded)
    {
        this.txtTime.text = MyUtils.ConvertSecoundToTime((int) ghost.time / 1000, true) ?? "";
        this.txtName.text = ghost.playerName;
        // onLoaded may run later, from the download callback, after this method has returned and
        // after NumberText has been set.
        LoadAvatar(ghost.iconUrl, ghost.iconId, onLoaded);
        this.NumberText.text = (this.myIndex + 1).ToString();
    }

    public void SetGhostData(GhostInfo ghost, bool hasPriorityGhost, Action onLoaded)
    {
        this.txtTime.text = MyUtils.ConvertSecoundToTime(ghost.time / 1000, true) ?? "";
        this.txtName.text = ghost.displayName;
        LoadAvatar(ghost.iconUrl, ghost.iconId, onLoaded);
        this.NumberText.text = (this.myIndex + 1).ToString();
    }

    /// <summary>
    /// A course record: the rider's best time (milliseconds) and profile.
    /// </summary>
    public void SetGhostData(PlayerRecord record, Action onLoaded)
    {
        this.txtTime.text = MyUtils.ConvertSecoundToTime(record.time / 1000, true) ?? "";
        this.txtName.text = record.player.nickname;
        LoadAvatar(record.player.iconUrl, record.player.iconId, onLoaded);
        this.NumberText.text = (this.myIndex + 1).ToString();
    }

    /// <summary>
    /// Replaces the myIndex + 1 number that SetGhostData writes, so call it after SetGhostData.
    /// </summary>
    public void SetNumberText(int number)
    {
        this.NumberText.text = number.ToString();
    }

    /// <summary>
    /// The rider's rank badge; null hides it.
    /// </summary>
    public void SetRankSprite(Sprite rankSprite)
    {
        RankImage.sprite = rankSprite;
        RankImage.gameObject.SetActive(rankSprite != null);
    }

    public void SetVIPStar(bool show)
    {
        VIPStar.SetActive(show);
    }

    /// <summary>
    /// Both branches run onLoaded once for each time the downloader calls back. On the download
    /// branch the sprite is replaced only when the row's image and the result both exist, but
    /// onLoaded runs either way, so a caller counting loaded rows still gets its signal.
    /// </summary>
    private void LoadAvatar(string iconUrl, int iconId, Action onLoaded)
    {
        if (iconUrl != null && iconUrl != "")
        {
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(iconUrl, (imgSprite, param) =>
            {
                if (this.avatar != null && imgSprite != null)
                {
                    this.avatar.sprite = imgSprite;
                }
                onLoaded?.Invoke();
            }, ImageAction.CROP, 64, 64, CacheType.Temp);
        }
        else
        {
            // Ids past the list fall back to index 0; for example, id 15 with 12 icons shows icon
            // 0. In this branch onLoaded runs synchronously, before the method returns.
            this.avatar.sprite = AssetModels.Instance.UserIconList[(iconId >= AssetModels.Instance.UserIconList.Count) ? 0 : iconId];
            onLoaded?.Invoke();
        }
    }
}
