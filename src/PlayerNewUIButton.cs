/*
 * Recolors a player entry's index text on UI selection. It turns white when selected, and red when
 * deselected unless the entry is the current user, whose color is left as it is.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerNewUIButton : MonoBehaviour,ISelectHandler, IDeselectHandler
{
    [SerializeField] private Text indexText;
    [SerializeField] private UIItemListPlayer uIItemListPlayer;

    public void OnSelect(BaseEventData eventData)
    {
        indexText.color = Color.white;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (!uIItemListPlayer.isCurrentUser)
        {
            indexText.color = Color.red;
        }
    }
}
