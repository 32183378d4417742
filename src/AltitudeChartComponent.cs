/*
 * Draws an altitude profile as a chain of LineRenderer segments, one segment between each pair of
 * consecutive points, and maps a rider's progress onto the same chart space. CreateChart must run
 * before GetPositionOnMap, because it sets startP, startHeight, ratioHeight and longOfRoad, which
 * the mapping reads. Height goes on the local z axis. It is measured from the first point's height
 * and scaled so the full height range fills heightChart. Along x, the chart spans lengthChart and
 * is centred on the component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AltitudeChartComponent : SingletonMonoBehaviour<AltitudeChartComponent>
{
    public GameObject prefabLine;
    public PosPlayerOnMapComponent prefabPosPlayer;

    protected Vector3 startP = Vector3.zero;
    protected float ratioHeight = 1;
    protected float startHeight;

    protected float ratioW;
    protected float addwidth;

    protected float heightChart = 40;

    protected float lengthChart = 1000;
    protected float longOfRoad;

    protected virtual void Start()
    {
    }

    public virtual void CreateChart(List<GeometryInfo> listInfo, List<Transform> pointObject, float longRoad)
    {
        longOfRoad = longRoad;
        var heightMax = pointObject.Max(r => r.position.y);
        var heightMin = pointObject.Min(r => r.position.y);
        // Flat routes give heightMax == heightMin; the ratio then falls back to 1, as every
        // relative height is zero.
        ratioHeight = heightMax > heightMin ? heightChart / (heightMax - heightMin) : 1;
        ratioW = lengthChart / longRoad;
        // Points are spaced evenly by index, not by distance. With 5 points the step is 1000 / 5 =
        // 200, so the four segments run from x = -500 to x = 300.
        addwidth = lengthChart / pointObject.Count;
        startHeight = pointObject[0].transform.position.y;
        startP = Vector3.left * lengthChart / 2;
        for (var i = 0; i < pointObject.Count - 1; i++)
        {
            var line = Instantiate(prefabLine, transform).GetComponent<LineRenderer>();
            line.name = "Line" + i;
            line.positionCount = 2;
            var p1 = startP;
            p1.x += addwidth * i;
            // z is height relative to the first point, so points lower than the start get a
            // negative z.
            p1.z = (pointObject[i].position.y - startHeight) * ratioHeight;
            line.SetPosition(0, p1);

            var p2 = startP;
            p2.x += addwidth * (i + 1);
            p2.z = (pointObject[i + 1].position.y - startHeight) * ratioHeight;
            line.SetPosition(1, p2);
            var p1P2 = p2 - p1;
            var pp1 = new Vector3(p2.x, 0, p1.z) - p1;

            Vector3.Angle(p1P2, pp1);
        }
    }


    public virtual Vector3 GetPositionOnMap(Transform player, float currentLength)
    {
        Vector3 fixPos = startP;

        // Distance maps linearly onto the chart: currentLength 0 gives -lengthChart/2 and
        // currentLength == longOfRoad gives +lengthChart/2. Before CreateChart runs, longOfRoad is
        // zero, so this float division yields infinity or NaN.
        fixPos.x = currentLength / longOfRoad * lengthChart - lengthChart / 2;
        fixPos.z = (player.position.y - startHeight) * ratioHeight;

        return fixPos;
    }


    /// <summary>
    /// Subclasses override this to supply a different parent; the UI chart returns its line
    /// renderer's transform.
    /// </summary>
    public virtual Transform GetParent()
    {
        return transform;
    }
}
