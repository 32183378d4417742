/*
 * A friend row with a nickname and a built-in avatar picked by icon index, and a button sprite
 * that is swapped on selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemListFriend : UIScrollItemBase
{
    [SerializeField] private Text    nickname;
    [SerializeField] private Image   avatar;
    [SerializeField] private Sprite imageNormal;

    public void SetupFriend(string nickName, int iconId)
    {
        this.nickname.text = nickName;
        // The icon id is used as a direct index into UserIconList.
        this.avatar.sprite = AssetModels.Instance.UserIconList[iconId];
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
