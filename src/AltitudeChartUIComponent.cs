/*
 * Builds the altitude profile as one UI polyline sized to rectBox. It places start and end icons
 * at its two ends, drops ruler ticks along it, and then lines up a flag and an info panel after
 * the last tick. Unlike the base class, x comes from each point's Distance in listInfo scaled by
 * ratioW and shifted so the first point sits at x = 0. y holds height above the lowest point.
 * listInfo and pointObject are read with the same index, so listInfo needs at least as many
 * entries as pointObject. Once a chart exists, FixedUpdate keeps the end icon pinned to the last
 * point.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AltitudeChartUIComponent : AltitudeChartComponent
{
    public UnityEngine.UI.Extensions.UILineRenderer lineRenderer;
    public RectTransform rectBox;
    public RectTransform lineRuler;
    [SerializeField] private GameObject startIcon;
    [SerializeField] private GameObject endIcon;
    private int endPointX;
    [Header("Fix players' positions info on map")]
    [SerializeField] private RectTransform mapInfo;
    [SerializeField] private RectTransform playerInfo;
    [SerializeField] private RectTransform map;
    [SerializeField] private Transform flagIcon;
    [SerializeField] private float surplusValue;
    [SerializeField] private float surplusFlagValue;

    public List<RectTransform> RectTransformsList;

    private void Start()
    {
        SetDisplayInfoPosition(mapInfo);
        SetDisplayInfoPosition(playerInfo);

    }

    /// <summary>
    /// Only y changes. rect.y is the rect's lower edge relative to its pivot (-pivot.y × height),
    /// so subtracting it raises the map's anchored y by pivot.y × height; with a centred pivot that
    /// is the map's top edge.
    /// </summary>
    private void SetDisplayInfoPosition(RectTransform target)
    {
        target.anchoredPosition = new Vector2(target.anchoredPosition.x, 
            map.anchoredPosition.y - map.rect.y);
    }

    public override void CreateChart(List<GeometryInfo> listInfo, List<Transform> pointObject, float longRoad)
    {
        // The chart takes rectBox's size at call time, so the layout must already have given the
        // rect its final size.
        heightChart = rectBox.rect.height;
        lengthChart = rectBox.rect.width;
        Debug.LogError($"x = {lengthChart}   y  = {heightChart}");
        longOfRoad = longRoad;

        var heightMax = pointObject.Max(r => r.position.y);
        var heightMin = pointObject.Min(r => r.position.y);

        ratioHeight = heightMax > heightMin ? heightChart / (heightMax - heightMin) : 1;
        ratioW = lengthChart / longRoad;
        addwidth = lengthChart / pointObject.Count;
        // Uses heightMin as the baseline, so profile y runs from zero up to the chart height.
        startHeight = heightMin;
        startP = Vector3.zero;
        // This offset puts the first point at x = 0. For example, with width 800 and longRoad
        // 4000, ratioW is 0.2; a first Distance of 100 gives startP.x = -20, and a point at
        // Distance 2100 lands at x = 400.
        startP.x -= listInfo[0].Distance * ratioW;
        var size = pointObject.Count;
        var points = new Vector2[size];
        for (var i = 0; i < size; i++)
        {
            var index = i ;
            var p = startP;
            p.x += listInfo[index].Distance * ratioW;
            // Measured from heightMin, so the lowest point sits at y = 0 and the highest at y =
            // heightChart.
            p.y = (pointObject[index].position.y - startHeight) * ratioHeight;
            points[i] = p;
        }

        lineRenderer.Points = points;
        lineRenderer.LineThickness = 6;

        startIcon.transform.localPosition = new Vector3(lineRenderer.Points[0].x, 
            startIcon.transform.localPosition.y, startIcon.transform.localPosition.z);
        // endPointX is the last point's index. It stays 0 for a one-point chart, in which case
        // FixedUpdate never moves the end icon.
        endPointX = lineRenderer.Points.Length - 1;
        endIcon.transform.localPosition = new Vector3(lineRenderer.Points[endPointX].x,
            endIcon.transform.localPosition.y, endIcon.transform.localPosition.z);

        CreateLineRuler(longOfRoad);
    }


    private void FixedUpdate()
    {
        // endPointX is 0 until CreateChart has filled Points, which keeps this from indexing an
        // empty polyline.
        if (endPointX != 0)
        {
            endIcon.transform.localPosition = new Vector3(lineRenderer.Points[endPointX].x,
                endIcon.transform.localPosition.y, endIcon.transform.localPosition.z);
        }
    }

    public override Transform GetParent()
    {
        return lineRenderer.transform;
    }

    public override Vector3 GetPositionOnMap(Transform player, float currentLength)
    {
        Vector3 fixPos = startP;

        // Unlike the base class, x runs from -1 at the start to lengthChart - 1 at the full road
        // length, with no centring. y uses the same heightMin baseline as the polyline, and z
        // keeps startP's zero.
        fixPos.x = currentLength / longOfRoad * lengthChart - 1;
        fixPos.y = (player.position.y - startHeight) * ratioHeight;

        return fixPos;
    }

    public void CreateLineRuler(float longRoad)
    {
        // With more than 20 points, a tick goes on every (Length / 20)-th point, starting at index
        // step. For example, 45 points give step 2 and ticks at 2, 4, …, 44, 22 in all. Shorter
        // charts get a tick on every point.
        if (lineRenderer.Points.Length > 20)
        {
            var step = lineRenderer.Points.Length / 20;
            for (int i = step;i < lineRenderer.Points.Length; i += step)
            {
                var line = Instantiate(lineRuler, lineRenderer.transform);
                // Each tick is a clone of lineRuler with its Text child removed; Unity carries out
                // Destroy at the end of the frame.
                Destroy(line.GetComponentInChildren<Text>().gameObject);

                line.transform.localPosition =  lineRenderer.Points[i];
                // RectTransformsList is never cleared here, so repeated calls add to the ticks
                // already listed.
                RectTransformsList.Add(line);
            }
        }
        else
        {
            foreach (var point in lineRenderer.Points)
            {
                var line = Instantiate(lineRuler, lineRenderer.transform);
                Destroy(line.GetComponentInChildren<Text>().gameObject);

                line.transform.localPosition = point;
                RectTransformsList.Add(line);
            }
        }

        // The flag goes surplusFlagValue to the right of the last listed tick in world space, and
        // mapInfo then goes surplusValue to the right of the flag.
        flagIcon.position = new Vector2(RectTransformsList[RectTransformsList.Count - 1].transform.position.x + surplusFlagValue,
            flagIcon.position.y);
        mapInfo.transform.position = new Vector2(flagIcon.position.x + surplusValue, mapInfo.transform.position.y);
    }
}
