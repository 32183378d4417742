/*
 * Keeps one marker for this rider on whichever altitude chart the scene has, preferring
 * AltitudeChartComponent and falling back to SlopAltitudeChartUIComponent. CreatePosition has to
 * run first; after that Update repositions the marker every frame from CurrentLength, and
 * DestroyPos removes it so that a later CreatePosition can build a new one.
 */
using UnityEngine;

/// <summary>
/// Puts a marker for this rider on the course's altitude chart (a PosPlayerOnMapComponent made from
/// the chart's prefab) and moves it along with the rider's distance.
/// </summary>
public class PositionPlayerOnMapComponent : MonoBehaviour
{
    private BikePlayer bikePlayer;
    private PosPlayerOnMapComponent marker;
    private AltitudeChartComponent chart;
    private SlopAltitudeChartUIComponent chartUI;

    private void Awake()
    {
        bikePlayer = GetComponent<BikePlayer>();
    }

    /// <summary>
    /// Returns at once if a marker already exists, so repeated calls never make duplicates; with
    /// neither chart in the scene it leaves no marker, and UpdateMarker then stays idle.
    /// </summary>
    public void CreatePosition()
    {
        if (marker)
            return;
        chart = FindObjectOfType<AltitudeChartComponent>();
        // The UI chart is searched only when no AltitudeChartComponent exists, so at most one of
        // chart and chartUI is set.
        chartUI = chart ? null : FindObjectOfType<SlopAltitudeChartUIComponent>();
        if (chart)
            marker = Instantiate(chart.prefabPosPlayer, chart.GetParent());
        else if (chartUI)
            marker = Instantiate(chartUI.prefabPosPlayer, chartUI.GetParent());
        else
            return;
        marker.name = "Pos_" + name;
        marker.SetData(bikePlayer.IsLocal, AssetModels.Instance.GetCharacterAvatarAsset(bikePlayer.IndexAvatar).Logo, bikePlayer.MyColor);
        // Places the marker immediately instead of waiting for the next Update.
        UpdateMarker();
    }

    public void UpdateAvatar(int indexAvatar)
    {
        if (marker)
            marker.UpdateAvatar(AssetModels.Instance.GetCharacterAvatarAsset(indexAvatar).Logo);
    }

    public void UpdateAnimator(bool enable)
    {
        if (marker)
            marker.UpdateAnimator(enable);
    }

    public void DestroyPos()
    {
        if (marker)
            Destroy(marker.gameObject);
        // Cleared even when Unity had already destroyed the marker, so CreatePosition's early
        // return no longer blocks making a new one.
        marker = null;
    }

    private void Update()
    {
        UpdateMarker();
    }

    private void UpdateMarker()
    {
        // Unity's bool test on an object also treats a destroyed marker as absent.
        if (!marker)
            return;
        if (chart)
            marker.transform.localPosition = chart.GetPositionOnMap(transform, bikePlayer.CurrentLength);
        else if (chartUI)
            marker.transform.localPosition = chartUI.GetPositionOnMap(transform, bikePlayer.CurrentLength);
    }
}
