/*
 * Colours one date slot: InitButton writes the date text, then picks a text colour and a
 * background colour from the ExplainColors value.
 */
using UnityEngine;
using UnityEngine.UI;
using DraroRo;
using WELVOVEX;
using Mapbox.Unity.Location;

public class CalendarSlotSetup : MonoBehaviour
{
    [SerializeField] Text dateText;
    [SerializeField] Image dateImage;

    public void InitButton(string date, ExplainColors color)
    {
        dateText.text = date;
        // Every listed value uses white text on a fixed colour, except RCHLDN, which is black on
        // white. Any other value returns early and keeps the previous colours, though the text is
        // already updated.
        switch (color)
        {
            case ExplainColors.LDNYKS:
                dateText.color = Color.white;
                dateImage.color = new Color32(17, 146, 204, 255);
                break;
            case ExplainColors.RCHLDN:
                dateText.color = Color.black;
                dateImage.color = Color.white;
                break;
            case ExplainColors.MKINYC:
                dateText.color = Color.white;
                dateImage.color = new Color32(229, 41, 145, 255);
                break;
            case ExplainColors.INSRCH:
                dateText.color = Color.white;
                dateImage.color = new Color32(64, 190, 90, 255);
                break;
            case ExplainColors.FRAPRS:
                dateText.color = Color.white;
                dateImage.color = new Color32(12, 48, 160, 255);
                break;
            case ExplainColors.YKSINS:
                dateText.color = Color.white;
                dateImage.color = new Color32(241, 196, 15, 255);
                break;
            default:
                return;
        }
    }
}
