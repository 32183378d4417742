/*
 * Holds the icon image and point text shown for one prize entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemPrize : MonoBehaviour
{
    public Image rewardIcon;
    public Text pointText;
}
