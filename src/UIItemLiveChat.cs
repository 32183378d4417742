/*
 * Fills a chat row with the message text and an avatar taken from the shared user icon list.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemLiveChat : MonoBehaviour
{
    [SerializeField] private Text MessageContent;
    [SerializeField] public Image Avatar;

    public void SetupData(string content, float userIconId)
    {
        // The float id is truncated to an int index; for example, 3.7 picks icon 3.
        Avatar.sprite = AssetModels.Instance.UserIconList[(int)userIconId];
        MessageContent.text = content;
    }
}
