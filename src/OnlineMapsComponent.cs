/*
 * Draws a course on an OnlineMaps map and controls when the map may zoom. OnCreateDataVideoSuccess
 * takes geometry points from the course screen (or the courseInfo passed in), or else from the
 * event screen. It spawns one UI marker per point, zooms and centres the map to fit them, traces
 * them with LinesOnMap and adds a start marker facing the second point. SetMapListener must be
 * called before UpdateMarkers redraws the line after map or camera changes. Each frame, Update
 * allows zooming only while the pointer is over a MouseTargetUI element, and mirrors that in the
 * static mouseOn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI.Extensions;
using Cysharp.Threading.Tasks;
using jp.co.galvivio.Application.RoomManagement;

/// <summary>
/// Marker structure.
/// </summary>
[Serializable]
public class MarkerData
{
    /// <summary>
    /// Name of the marker.
    /// </summary>
    public string title;

    /// <summary>
    /// Coordinates.
    /// </summary>

    public double longitude;

    public double latitude;

    /// <summary>
    /// Population in city.
    /// </summary>
    public string population;
}

/// <summary>
/// Links a MarkerData to its spawned UI object and RectTransform.
/// </summary>
public class MarkerInstance
{
    public MarkerData data;
    public GameObject gameObject;
    public RectTransform transform;
}

public class OnlineMapsComponent : MonoBehaviour
{
    /// <summary>
    /// Null until the first OnCreateDataVideoSuccess; UpdateMarkers returns early while it is null.
    /// </summary>
    List<MarkerInstance> markers;

    public CourseMapScreen course;
    public EventMapScreen eventMapScreen;
    public UnityEngine.UI.Extensions.UILineRenderer lines;
    /// <summary>
    /// World-space line through the course points, rebuilt by UpdateMarkers.
    /// </summary>
    public LineRenderer LinesOnMap;

    /// <summary>
    /// Forwarder, if you want to move the map using the mouse.
    /// </summary>
    public OnlineMapsRawImageTouchForwarder forwarder;

    /// <summary>
    /// This container holds the markers.
    /// </summary>
    public RectTransform container;

    /// <summary>
    /// This prefab is used to create marker.
    /// </summary>
    public GameObject prefab;

    /// <summary>
    /// Markers data.
    /// </summary>
    public MarkerData[] datas;

    /// <summary>
    /// Texture2D for start point
    /// </summary>
    public Texture2D startPointTexture;

    //Reference Map Camera
    public Camera MapCamera;

    /// <summary>
    /// Static copy of control.allowZoom for other scripts, rewritten every frame by Update.
    /// </summary>
    public static bool mouseOn;

    Canvas canvas;

    OnlineMaps map;
    OnlineMapsTileSetControl control;

    // Use this for initialization
    void OnEnable()
    {
        canvas = container.GetComponentInParent<Canvas>();
    }

    void Start()
    {
        map = OnlineMaps.instance;
        control = OnlineMapsTileSetControl.instance;
    }



    //Update
    void Update()
    {
        // Zooming is allowed only while the pointer is over a MouseTargetUI element, and this is
        // re-evaluated every frame.
        control.allowZoom = isMouseOverUI();
        mouseOn = control.allowZoom;
    }

    //　UIにマウス座標があるか
    bool isMouseOverUI()
    {

        // Pointerイベントデータを作成.
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);

        // Pointerにマウスの座標を格納.
        pointerEventData.position = Input.mousePosition;

        // Rayが当たったGraphicRaycasterを取得 
        List<RaycastResult> raycastResultList = new List<RaycastResult>();

        // Collects every UI element under the mouse, not just the top one, so a MouseTargetUI
        // anywhere in the stack counts.
        EventSystem.current.RaycastAll(pointerEventData, raycastResultList);

        //レイの判定にひっかかったのがマップなのかどうか
        for (int i = 0; i < raycastResultList.Count; i++)
        {
            if (raycastResultList[i].gameObject.GetComponent<MouseTargetUI>() != null)
                return true;
        }
        return false;
    }

    public void SetMapListener()
    {
        // Both map updates and camera orbit moves redraw the line; calling this twice subscribes
        // twice.
        map.OnMapUpdated += UpdateMarkers;
        OnlineMapsCameraOrbit.instance.OnCameraControl += UpdateMarkers;
    }

    private void SetText(RectTransform rt, string childName, string value)
    {
        var tr = rt.Find(childName);
        // A missing child or a missing Text component leaves the marker unchanged.
        if (tr == null) return;
        var txt = tr.gameObject.GetComponent<Text>();
        if (txt != null) txt.text = value;
    }

    [ContextMenu("Reload")]
    public void OnCreateDataVideoSuccess(CourseInfo courseInfo = null)
    {

        // Fetched here as well, so the method has them even when it runs before Start, for example
        // from the context menu.
        if (!map) { map = OnlineMaps.instance; }
        if (!control) { control = OnlineMapsTileSetControl.instance; }

        // Old markers and the start marker are removed before the new set is built.
        ClearMarker();
        markers = new List<MarkerInstance>();

        double sumLat = 0;
        double sumLng = 0;
        var ms = new System.Collections.Generic.List<MarkerData>();

        // The bounds start at 0 and are only overwritten in the branches below.
        double minLong = 0;
        double maxLong = 0;
        double minLat = 0;
        double maxLat = 0;
        int lengthList = 0;
        // course takes priority over eventMapScreen (a given courseInfo is drawn in place of the course's); if
        // neither is set, lengthList stays 0.
        if (course != null)
        {
            var courseInfoData = courseInfo ?? course.CourseInfoData;
            lengthList = courseInfoData.GeometryList.Count;
            foreach (var item in courseInfoData.GeometryList)
            {
                var m = new MarkerData();
                m.latitude = item.Latitude; ;
                m.longitude = item.Longitude;
                // Altitude is shown as text; for example, 120 becomes "120m".
                m.population = item.Altitude.ToString() + "m";
                ms.Add(m);
                sumLat += m.latitude;
                sumLng += m.longitude;
            }
            minLong = courseInfoData.GeometryList.Min(x => x.Longitude);
            maxLong = courseInfoData.GeometryList.Max(x => x.Longitude);
            minLat = courseInfoData.GeometryList.Min(x => x.Latitude);
            maxLat = courseInfoData.GeometryList.Max(x => x.Latitude);
        }
        else if (eventMapScreen != null)
        {
            lengthList = eventMapScreen.CourseInfoData.GeometryList.Count;
            foreach (var item in eventMapScreen.CourseInfoData.GeometryList)
            {
                var m = new MarkerData();
                m.latitude = item.Latitude; ;
                m.longitude = item.Longitude;
                m.population = item.Altitude.ToString() + "m";
                ms.Add(m);
                sumLat += m.latitude;
                sumLng += m.longitude;
            }
            minLong = eventMapScreen.CourseInfoData.GeometryList.Min(x => x.Longitude);
            maxLong = eventMapScreen.CourseInfoData.GeometryList.Max(x => x.Longitude);
            minLat = eventMapScreen.CourseInfoData.GeometryList.Min(x => x.Latitude);
            maxLat = eventMapScreen.CourseInfoData.GeometryList.Max(x => x.Latitude);
        }

        datas = ms.ToArray();

        lines.LineThickness = 8f;
        // The larger of the two spans, in degrees, sets the zoom; for example, a 0.08 by 0.1 box
        // uses 0.1.
        double longRange = maxLong - minLong;
        double latRange = maxLat - minLat;
        double maxRange = Mathf.Max((float)longRange, (float)latRange);

        // The zoom is set first, then the map is centred on the mean of all points, which is the
        // sums divided by lengthList.
        map.floatZoom = GetZoomLevel((float)maxRange);
        map.SetPosition(sumLng / lengthList, sumLat / lengthList);





        //Create markers.
        foreach (var data in datas)
        {
            // Each instance is parented to container at unit scale, and its Title and Population
            // children get the point's text.
            var go = Instantiate(prefab);
            go.name = data.title;
            var rt = go.transform as RectTransform;
            rt.SetParent(container);
            go.transform.localScale = Vector3.one;
            //Create marker object.
            var m = new MarkerInstance();
            m.data = data;
            m.gameObject = go;
            m.transform = rt;
            SetText(rt, "Title", data.title);
            SetText(rt, "Population", data.population);
            //Add to list.
            markers.Add(m);
        }

        UpdateMarkers();
        if (markers.Count > 0)
        {
            // The start marker goes on the first point. With two or more points it is turned
            // toward the second, with angle/360 giving a fraction of a turn: 90 degrees gives 1 -
            // 0.25 = 0.75.
            var startMarker = OnlineMapsMarkerManager.CreateItem(markers[0].data.longitude, markers[0].data.latitude, startPointTexture);
            if (markers.Count > 1)
                startMarker.rotation = 1 - OnlineMapsUtils.Angle2D(new Vector2((float)markers[0].data.longitude, (float)markers[0].data.latitude), new Vector2((float)markers[1].data.longitude, (float)markers[1].data.latitude)) / 360; //markers[0] - position
        }
    }

    private float GetZoomLevel(float range)
    {
        int sourceTile = 256;
        // Computes log2(width * 360 / (range * 5) / 256), the zoom at which map.width pixels span
        // five times range degrees of a 256-pixel-tile world. Example: width 1024 and range 0.1
        // give log2(2880), about 11.49.
        return Mathf.Log(map.width * 360 / (range * 5f) / sourceTile) / Mathf.Log(2);
    }

    /// <summary>
    /// Updates markers positions.
    /// </summary>
    void UpdateMarkers()
    {
        // Returns before any OnCreateDataVideoSuccess has run; an empty list leaves the line as it
        // was.
        if (markers == null) { return; }
        if (markers.Count > 0)
        {
            var datasT = new System.Collections.Generic.List<Vector3>();
            foreach (var data in markers)
            {
                var temp = control.GetWorldPosition(data.data.longitude, data.data.latitude);
                // One vertex at y = 0.1 per course point, in course order.
                datasT.Add(new Vector3(temp.x, 0.1f, temp.z));
            }

            LinesOnMap.positionCount = datasT.Count();
            LinesOnMap.SetPositions(datasT.ToArray());
        }
    }

    /// <summary>
    /// Clears all markers.
    /// </summary>
    public void ClearMarker()
    {
        Debug.Log("ClearMarker: " + markers);
        // Destroys each spawned object, then removes every marker held by OnlineMapsMarkerManager,
        // including the start marker.
        if (markers != null && markers.Count > 0)
        {
            foreach (var marker in markers)
            {
                Destroy(marker.gameObject);
            }
            markers.Clear();
        }
        // Remove Start marker.
        OnlineMapsInteractiveElementManager<OnlineMapsMarkerManager, OnlineMapsMarker>.instance.RemoveAll(true);
    }


}
