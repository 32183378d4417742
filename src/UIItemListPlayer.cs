using UnityEngine;
using UnityEngine.UI;

public class UIItemListPlayer : UIScrollItemBase
{
    [SerializeField] private Text    Nickname;
    [SerializeField] private Image   Avatar;
    [SerializeField] private Sprite  HighLightSprite;


    public string NickName =>Nickname.text;

    public Sprite AvatarSprite => this.Avatar.sprite;


    public void SetupPlayer(string nickname, int IconId, string iconUrl)
    {
        this.Nickname.text = nickname;
        if (iconUrl != null && iconUrl != "")
        {
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(iconUrl, (imgSprite, param) =>
            {
                if (this.Avatar != null && imgSprite != null)
                {
                    this.Avatar.sprite = imgSprite;
                }
            }, ImageAction.CROP, 64, 64, CacheType.Temp);
        }
        else
        {
            this.Avatar.sprite = AssetModels.Instance.UserIconList[IconId];
        }
    }

    public void DisableButton()
    {
        GetComponent<Button>().interactable = false;
    }

    public void ShowHighLight()
    {
        Debug.Log("<color=red>SET HIGHLIGHT</color>");
        var button = GetComponent<Button>();
        button.spriteState = new SpriteState
        {
            highlightedSprite = button.spriteState.highlightedSprite,
            pressedSprite     = button.spriteState.pressedSprite,
            selectedSprite    = button.spriteState.selectedSprite,
            disabledSprite    = HighLightSprite,
        };
    }
}
