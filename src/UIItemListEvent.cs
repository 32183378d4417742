/*
 * An event row that shows a title and up to five star objects, and swaps its button sprite between
 * a normal sprite and the highlighted sprite on selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIItemListEvent : UIScrollItemBase
{
    [SerializeField] private Text             text;
    [SerializeField] private List<GameObject> stars;
    [SerializeField] private Sprite imageNormal;

    public void SetButton(string textStr, int star)
    {
        this.text.text = textStr;
        // A count of 7 is capped to 5 and turns on stars[0] to stars[4]. A count of zero or less
        // turns none on.
        star = star > 5 ? 5 : star;
        if (star > 0)
        {
            for (int i = 1; i <= star; i++)
            {
                this.stars[i - 1].SetActive(true);
            }
        }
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
