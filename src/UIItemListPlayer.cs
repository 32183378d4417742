/*
 * A player row that shows a nickname and an avatar. The avatar is downloaded when an address is
 * given and otherwise taken from UserIconList. The row keeps the user's id, introduction and
 * current-user flag for callers, and can show a host or user mask, a rank badge and a disabled
 * state. ShowHighLight works through the button's disabled sprite, so the highlight only appears
 * once DisableButton has made the button non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemListPlayer : UIScrollItemBase
{
    [SerializeField] private Text    Nickname;
    [SerializeField] private Image   Avatar;
    [SerializeField] private Sprite  HighLightSprite;
    [SerializeField] private GameObject HostMask;
    [SerializeField] private GameObject UserMask;
    [SerializeField] private Image   RankImage;


    public string NickName =>Nickname.text;

    public Sprite AvatarSprite => this.Avatar.sprite;

    public int UserId { get; private set; }

    public string Intro { get; private set; }

    public bool isCurrentUser { get; private set; }


    public void SetupPlayer(string nickname, int IconId, string iconUrl)
    {
        this.Nickname.text = nickname;
        if (iconUrl != null && iconUrl != "")
        {
            // The download is asynchronous. Until it returns, the avatar keeps whatever sprite the
            // row already had.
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
            // IconId is used as a direct index into UserIconList, with no range fallback.
            this.Avatar.sprite = AssetModels.Instance.UserIconList[IconId];
        }
    }

    /// <summary>
    /// A share-ride participant row. Rows are reused, so both masks start hidden; the caller shows
    /// the one that applies.
    /// </summary>
    public void SetupPlayer(int userId, string nickname, int iconId, string iconUrl, string introduction,
        bool isHost, bool isCurrentUser)
    {
        UserId = userId;
        Intro = introduction;
        this.isCurrentUser = isCurrentUser;
        HostMask.SetActive(false);
        UserMask.SetActive(false);
        // The ids and flags are stored before the shared setup runs, so they are set even while
        // the avatar download is pending.
        SetupPlayer(nickname, iconId, iconUrl);
    }

    public void ShowHostMask()
    {
        HostMask.SetActive(true);
    }

    public void ShowUserMask()
    {
        UserMask.SetActive(true);
    }

    /// <summary>
    /// The rider's rank badge; null hides it.
    /// </summary>
    public void ShowPlayerRank(Sprite rankSprite)
    {
        RankImage.sprite = rankSprite;
        RankImage.gameObject.SetActive(rankSprite != null);
    }

    public void DisableButton()
    {
        // A disabled button shows its disabled sprite, and ShowHighLight replaces that sprite.
        GetComponent<Button>().interactable = false;
    }

    public void ShowHighLight()
    {
        Debug.Log("<color=red>SET HIGHLIGHT</color>");
        var button = GetComponent<Button>();
        // SpriteState is a struct, so it is rebuilt and assigned as a whole. Only the disabled
        // sprite changes, to HighLightSprite.
        button.spriteState = new SpriteState
        {
            highlightedSprite = button.spriteState.highlightedSprite,
            pressedSprite     = button.spriteState.pressedSprite,
            selectedSprite    = button.spriteState.selectedSprite,
            disabledSprite    = HighLightSprite,
        };
    }
}
