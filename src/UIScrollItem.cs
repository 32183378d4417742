/*
 * A general scroll item with an icon, a text label and a claimed marker. On selection it swaps its
 * button between two serialized sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollItem : UIScrollItemBase
{
    [SerializeField] private Image   icon;
    [SerializeField] private Sprite  imageNomarl;
    [SerializeField] private Sprite  imageHighlight;
    [SerializeField] private Text    txtName;

    public Texture TextureIcon => icon.mainTexture;

    private GameObject ClaimedObject
    {
        // The claimed marker is the icon's first child, so an icon with no children throws here.
        get { return this.icon.transform.GetChild(0).gameObject; }
    }

    public void SetDataSprite(Sprite sp)
    {
        this.icon.sprite = sp;
    }

    public void SetDataMissionLogin(int index)
    {
        // Shows the number as plain text; for example, index 3 displays "3".
        txtName.text = index.ToString();
    }

    public void SetDataSpriteColor(Color color)
    {
        // Tints the icon without changing its sprite.
        icon.color = color;
    }

    public void SetClaimed(bool isClaimed)
    {
        this.ClaimedObject.SetActive(isClaimed);
    }

    public override void UnSelect()
    {
        btnClick.image.sprite = imageNomarl;
    }

    public override void Select()
    {
        btnClick.image.sprite = imageHighlight;
    }
}
