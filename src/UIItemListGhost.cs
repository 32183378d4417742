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
    public           string  Name         => txtName.text;
    public           string  Time         => txtTime.text;
    public           Sprite  AvatarSprite => avatar.sprite;
    public bool IsSelected { get; set; }

    public void SetGhostData(ResultGame ghost)
    {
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
            this.avatar.sprite = AssetModels.Instance.UserIconList[(ghost.iconId >= AssetModels.Instance.UserIconList.Count) ? 0: ghost.iconId];
        }

        this.NumberText.text = (this.myIndex + 1).ToString();
    }


    public void SetGhostData(GhostInfo ghost)
    {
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
        btnClick.image.sprite = btnClick.spriteState.disabledSprite;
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
}
