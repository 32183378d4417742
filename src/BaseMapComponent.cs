/*
 * Loads a course's geometry points into marker UI objects and a world-space line on an OnlineMaps
 * map, frames the map on the course, and redraws the line when the map or orbit camera changes.
 * OnCreateDataVideoSuccess clears old markers and turns each point into a MarkerData. It then
 * centres and zooms the map on the points' bounding box, instantiates one prefab per point under
 * the container, and calls UpdateMarkers to project the points into the line. UpdateMarkers reads
 * the shared markers list, so it does nothing until a course is loaded. SetMapListener hooks it to
 * later map moves and needs map to be set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class BaseMapComponent : MonoBehaviour
{
    public UILineRenderer lines;

    List<MarkerInstance> markers;
    public LineRenderer LinesOnMap, LinesOnMap2;

    public OnlineMapsRawImageTouchForwarder forwarder;

    public RectTransform container;

    public GameObject prefab;

    public MarkerData[] datas;

    Canvas canvas;

    OnlineMaps map;

    OnlineMapsTileSetControl control;

    public Texture2D startPointTexture;

    public Camera MapCamera;

    /// <summary>
    /// Mirrors control.allowZoom each frame so other code can read the zoom state without a
    /// reference to this component.
    /// </summary>
    public static bool mouseOn = false;

    private void OnEnable()
    {
        canvas = container.GetComponentInParent<Canvas>();
    }

    void Start()
    {
        map = OnlineMaps.instance;
        control = OnlineMapsTileSetControl.instance;
    }

    private void Update()
    {
        // Zoom is enabled only while the pointer is over a UI object carrying MouseTargetUI;
        // elsewhere the map ignores zoom input.
        control.allowZoom = isMouseOverUI();
        mouseOn = control.allowZoom;
    }

    /// <summary>
    /// Raycasts all UI raycasters at the mouse position and returns true on the first hit whose own
    /// GameObject has MouseTargetUI; a parent having it does not count.
    /// </summary>
    bool isMouseOverUI()
    {

        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = Input.mousePosition;

        List<RaycastResult> results = new List<RaycastResult>();

        EventSystem.current.RaycastAll(pointerEventData, results);

        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].gameObject.GetComponent<MouseTargetUI>() != null)
            {
                return true;
            }
        }

        return false;
    }

    public void SetMapListener()
    {
        map.OnMapUpdated += UpdateMarkers;
        OnlineMapsCameraOrbit.instance.OnCameraControl += UpdateMarkers;
    }
    void SetText(RectTransform rt, string childName, string value)
    {
        Transform child = rt.Find(childName);
        if (child == null)
        {
           return;
        }

        Text text = child.gameObject.GetComponent<Text>();
        if (text != null)
        {
            text.text = value;
        }
    }

    [ContextMenu("Reload")]
    public void OnCreateDataVideoSuccess(CourseInfo CourseInfoData)
    {
        // Falls back to the singletons because this can be called before Start has assigned them.
        if (!map)
        {
            map = OnlineMaps.instance;
        }

        if (!control)
        {
            control = OnlineMapsTileSetControl.instance;
        }

        ClearMarker();

        markers = new List<MarkerInstance>();
        Debug.LogError("OnCreateDataVideoSuccess");
        double sumLat = 0;
        double sumLong = 0;

        List<MarkerData> markerData = new List<MarkerData>();

        double minLng = 0;
        double maxLng = 0;

        double minLat = 0;
        double maxLat = 0;

        if (CourseInfoData != null)
        {
            var count = CourseInfoData.GeometryList.Count;

            foreach(GeometryInfo data in CourseInfoData.GeometryList)
            {
                MarkerData newPoint = new MarkerData();
                newPoint.latitude = data.Latitude;
                newPoint.longitude = data.Longitude;
                // Altitude becomes the marker's Population label, e.g. 120 becomes "120m".
                newPoint.population = data.Altitude.ToString() + "m";
                markerData.Add(newPoint);

                sumLat += newPoint.latitude;
                sumLong += newPoint.longitude;
            }

            // An empty GeometryList makes these LINQ Min and Max calls throw
            // InvalidOperationException; a null CourseInfoData leaves all four bounds at 0.
            minLng = CourseInfoData.GeometryList.Min(x => x.Longitude);
            maxLng = CourseInfoData.GeometryList.Max(x => x.Longitude);

            minLat = CourseInfoData.GeometryList.Min(x => x.Latitude);
            maxLat = CourseInfoData.GeometryList.Max(x => x.Latitude);
        }

        datas = markerData.ToArray();

        lines.LineThickness = 8;

        // The larger of the longitude and latitude spans, in degrees, drives the zoom, e.g. spans
        // 0.08 and 0.05 give 0.08.
        double pixelsLat = Mathf.Max((float)(maxLng - minLng), (float)(maxLat - minLat));

        // Centre of the bounding box, passed longitude first.
        map.SetPosition((minLng + maxLng) / 2, (minLat + maxLat) / 2);

        map.floatZoom = GetZoomLevel((float)pixelsLat);

        //create new markers
        foreach (MarkerData d in datas)
        {
            GameObject go = Instantiate(prefab);
            go.name = d.title;

            RectTransform rt = go.transform as RectTransform;
            rt.SetParent(container);
            // SetParent keeps the world scale by default, so local scale is reset to 1 to keep the
            // prefab's own size inside the container.
            go.transform.localScale = Vector3.one;

            MarkerInstance mi = new MarkerInstance();
            mi.data = d;
            mi.gameObject = go;
            mi.transform = rt;

            SetText(rt, "Title", d.title);
            SetText(rt, "Population", d.population);

            markers.Add(mi);
        }

        // Draws the line at once instead of waiting for the next map update event.
        UpdateMarkers();
        var num = markers.Count;
    }

    /// <summary>
    /// Converts a span in degrees to a fractional zoom: map width times 360, over the span widened
    /// by 40 percent, over the 256-pixel tile width, then log base 2. Example: width 1024 and span
    /// 0.1 give 1024 × 360 / 0.14 / 256 ≈ 10286, and log2 of that ≈ 13.3.
    /// </summary>
    float GetZoomLevel(float range)
    {
        var tileWidthInPixels = 256;

        var ratio = map.width * 360 / (range * 1.4f) / tileWidthInPixels;

        var zoom = Mathf.Log(ratio) / Mathf.Log(2);

        return zoom;
    }

    /// <summary>
    /// Projects each marker's longitude and latitude to a world position through the tile-set
    /// control and writes them, in list order, as the vertices of LinesOnMap.
    /// </summary>
    void UpdateMarkers()
    {
        if (markers == null)
        {
            return;
        }

        if (markers.Count > 0)
        {
            List<Vector3> datapoints = new List<Vector3>();
            for (int i = 0; i < markers.Count; i ++)
            {
                var newpoints = control.GetWorldPosition(markers[i].data.longitude, markers[i].data.latitude);
                // Every vertex is given height 0.1, so the line lies flat at one height whatever
                // the projected height was.
                newpoints.y = 0.1f;
                datapoints.Add(newpoints);
            }

            LinesOnMap.positionCount = datapoints.Count();
            LinesOnMap.SetPositions(datapoints.ToArray());
        }
    }

    /// <summary>
    /// Destroys each marker GameObject and empties the list, then also removes every marker held by
    /// the OnlineMaps marker manager.
    /// </summary>
    public void ClearMarker()
    {
        Debug.Log("ClearMarker: " + markers);
        if (markers != null && markers.Count > 0)
        {
            foreach (MarkerInstance instance in markers)
            {
                Destroy(instance.gameObject);
            }

            markers.Clear();
        }
        OnlineMapsInteractiveElementManager<OnlineMapsMarkerManager, OnlineMapsMarker>.instance.RemoveAll(true);
    }
}
