/*
 * An event row whose picture comes from an online address. Selection is shown by turning the
 * Selected object on or off instead of changing the button sprite.
 */
using UnityEngine;

public class UIItemListEventImage : UIScrollItemBase
{
    [SerializeField] private LoadOnlineImageToCanvas EventImage; 
    [SerializeField] private GameObject   Selected;

    public void SetButton(string imageUrl)
    {
        this.EventImage.SetImage(imageUrl);
    }

    public override void UnSelect()
    {
        this.Selected.SetActive(false);
    }

    public override void Select()
    {
        this.Selected.SetActive(true);
    }
}
