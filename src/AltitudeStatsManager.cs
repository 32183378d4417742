/*
 * Writes a rider's travelled distance, remaining distance and remaining time into
 * Japanese-labelled Text fields, and slides the stat box horizontally. Distances show two decimals
 * and minutes one, so 3.456 appears as 3.46.
 */
using UnityEngine;
using UnityEngine.UI;

public class AltitudeStatsManager : MonoBehaviour
{
    [SerializeField]private GameObject PlayerStatBox;
    [SerializeField]private Text playerDistance;
    [SerializeField]private Text playerRemainDistance;
    [SerializeField] private Text RemainTime; // Time remain 

    [SerializeField]  private float offset;

    public void updatePlayerStatPos(float newpos)
    {
        var statRect = PlayerStatBox.GetComponent<RectTransform>();
        // The box's anchored x becomes newpos plus offset; its y stays unchanged.
        statRect.anchoredPosition = new Vector2(newpos + offset, statRect.anchoredPosition.y);
    }

    public void SetPlayerRemainDistance(float stat)
    {
        playerRemainDistance.text = "あと   " + stat.ToString("F2") + "  km";

    }

    public void SetTimeRemain(float min)
    {
        RemainTime.text = "あと   " + min.ToString("F1") + "  分";

    }

    public void SetPlayerDistance(float stat)
    {
        playerDistance.text = "走行距離   " + stat.ToString("F2") + "  km";
    }
}
