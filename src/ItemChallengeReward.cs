/*
 * Scroll list item that shows a challenge reward by putting the given sprite on its icon.
 */
using jp.co.galvivio.Application.RoomManagement;
using Galvivio;
using UnityEngine;
using UnityEngine.UI;

public class ItemChallengeReward : UIScrollItemBase
{
    public Image icon;
    public void SetIconReward(Sprite iconSprite)
    {
        icon.sprite = iconSprite;
    }
}
