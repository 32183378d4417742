/*
 * Draws a road's altitude profile into a UILineRenderer and places ruler, start, end and flag
 * markers on it. CreateChart must run first: it sets the horizontal and vertical scales and the
 * road length, which GetPositionOnMap later uses to place a player on the same chart, and it ends
 * by calling CreateLineRuler. FixedUpdate keeps the end icon on the last point once a chart with
 * more than one point exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class SlopAltitudeChartUIComponent : MonoBehaviour
{
    public GameObject prefabLine;
    public PosPlayerOnMapComponent prefabPosPlayer;
    protected Vector3 startP = Vector3.zero;

    protected float startHeight = 0f;
    protected float ratioW = 0f;
    protected float ratioHeight = 1f;
    protected float heightChart = 40f;
    protected float lengthChart = 1000f;
    protected float addwidth = 0f;

    protected float longOfRoad;

    public UILineRenderer lineRenderer;
    public RectTransform rectBox;
    public RectTransform lineRuler;

    [SerializeField] private GameObject startIcon;
    [SerializeField] private GameObject endIcon;
    private int endPointX;

    [Header("Fix players' positions info on map")]
    [SerializeField] private RectTransform mapInfo;

    [SerializeField]
    private RectTransform playerInfo;

    [SerializeField] private RectTransform map;
    [SerializeField] private Transform flagIcon;
    [SerializeField] private float surplusValue; //1/2 Width
    [SerializeField] private float surplusFlagValue;
    public List<RectTransform> RectTransformsList;

    private void Start()
    {
        SetDisplayInfoPosition(mapInfo);
        SetDisplayInfoPosition(playerInfo);
    }

    private void SetDisplayInfoPosition(RectTransform target)
    {
        // rect.y is the offset from the pivot to the bottom edge, so with pivot 0.5 and height 200
        // it is -100 and the target y becomes map's y plus 100; x is kept.
        target.anchoredPosition = new Vector2(target.anchoredPosition.x,
            map.anchoredPosition.y - map.rect.y);
    }

    public void CreateChart(List<GeometryInfo> listInfo, List<Transform> pointObject, float longRoad)
    {
        heightChart = rectBox.rect.height;
        lengthChart = rectBox.rect.width;
        Debug.LogError($"x = {lengthChart}   y  = {heightChart}");
        longOfRoad = longRoad;

        // pointObject must not be empty, because Max and Min throw on an empty sequence, and
        // listInfo needs at least as many entries as pointObject.
        var maxHeight = pointObject.Max(r => r.position.y);
        var minHeight = pointObject.Min(r => r.position.y);

        // Equal heights at every point give a ratio of 1, as every relative height is zero.
        ratioHeight = maxHeight > minHeight ? heightChart / (maxHeight - minHeight) : 1;

        // Horizontal scale in chart units per road unit: width 1000 and road 5000 give 0.2.
        ratioW = lengthChart / longRoad;
        addwidth = (lengthChart / pointObject.Count);

        startHeight = minHeight;

        startP = Vector2.zero;
        // Offsets by the first point's distance so the first point lands at x = 0; with distances
        // 100 and 2600 and scale 0.2, the points sit at 0 and 500.
        startP.x = startP.x - listInfo[0].Distance * ratioW;

        var p = startP;
        int countPoint = pointObject.Count;
        Vector2[] pointList = new Vector2[countPoint];
        for (int i = 0; i < countPoint; i++)
        {
            var curIndex = i;
            Vector3 tmpP = p;
            tmpP.x = tmpP.x + (listInfo[curIndex].Distance) * ratioW;
            // Altitude above the lowest point times the vertical scale: height 40 and altitudes 10
            // to 30 give scale 2, so altitude 20 maps to y = 20.
            tmpP.y = (pointObject[curIndex].position.y - startHeight) * ratioHeight;
            pointList[i] = tmpP;
        }

        lineRenderer.Points = pointList;

        lineRenderer.LineThickness = 4f;

        startIcon.transform.localPosition = new Vector3(lineRenderer.Points[0].x, startIcon.transform.localPosition.y,
            startIcon.transform.localPosition.z);
        endPointX = lineRenderer.Points.Length - 1;
        endIcon.transform.localPosition = new Vector3(lineRenderer.Points[endPointX].x,
            endIcon.transform.localPosition.y,
            endIcon.transform.localPosition.z);

        CreateLineRuler(longOfRoad);
    }

    private void FixedUpdate()
    {
        // endPointX stays 0 until CreateChart runs with at least two points, so the icon is not
        // moved before then.
        if (endPointX != 0)
        {
            endIcon.transform.localPosition = new Vector3(lineRenderer.Points[endPointX].x,
                endIcon.transform.localPosition.y, endIcon.transform.localPosition.z);
        }
    }

    public Transform GetParent()
    {
        return lineRenderer.transform;
    }

    public Vector3 GetPositionOnMap(Transform player, float currentLength)
    {
        Vector3 tmp = startP;
        // Uses the share of road travelled without the first point's offset: 2500 of 5000 on a
        // 1000-wide chart gives x = 499. y uses the same formula as the chart points.
        tmp.x = (currentLength / longOfRoad) * lengthChart - 1;
        tmp.y = (player.position.y - startHeight) * ratioHeight;
        return tmp;
    }

    public void CreateLineRuler(float longRoad)
    {
        // Removes rulers made by an earlier call, found by their name, before adding new ones.
        lineRenderer.GetComponentsInChildren<Transform>().Where(o => o.name == "ruler").ToList()?.
            ForEach(item => Destroy(item.gameObject));
        if (lineRenderer.Points.Length > 20)
        {
            // Integer step that gives about 20 rulers: 45 points give step 2 and rulers at indices
            // 2, 4, ..., 44.
            int middleIndex = lineRenderer.Points.Length / 20;
            for (int i = middleIndex; i < lineRenderer.Points.Length; i += middleIndex)
            {
                RectTransform newLineRuler =
                    Instantiate(lineRuler, lineRenderer.transform);
                // Each ruler clone has its Text child removed, so only the mark is kept.
                Destroy(newLineRuler.GetComponentInChildren<Text>().gameObject);
                newLineRuler.transform.localPosition = lineRenderer.Points[i];
                newLineRuler.gameObject.name = "ruler";
                RectTransformsList.Add(newLineRuler);
            }
        }
        else
        {
            foreach (var point in lineRenderer.Points)
            {
                var newLineRuler = Instantiate(lineRuler, lineRenderer.transform);
                Destroy(newLineRuler.GetComponentInChildren<Text>().gameObject);

                newLineRuler.transform.localPosition = point;
                newLineRuler.gameObject.name = "ruler";
                RectTransformsList.Add(newLineRuler);
            }
        }

        // Puts the flag at the x of the last ruler in the list plus surplusFlagValue, then places
        // mapInfo surplusValue beyond the flag.
        flagIcon.position =
            new Vector2(RectTransformsList[RectTransformsList.Count - 1].transform.position.x +
                        surplusFlagValue, flagIcon.position.y);
        mapInfo.transform.position = new Vector2(flagIcon.position.x + surplusValue,
            mapInfo.transform.position.y);
    }
}
