/*
 * A mail row that shows a title, a send time and a read marker. On selection it swaps its button
 * sprite between the serialized normal sprite and the button's highlighted sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemListMail : UIScrollItemBase
{
    [SerializeField] private Text    mailName;
    [SerializeField] private Text    mailTime;
    [SerializeField] private Sprite        imageNormal;
    [SerializeField] private GameObject    checker;

    public void SetupMail(string Title, string sendTime, bool isReaded)
    {
        this.mailName.text = Title;
        this.mailTime.text = sendTime;
        // The checker is shown when the mail has been read.
        this.checker.SetActive(isReaded);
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
