/*
 * Builds a course display from a list of geometry points: one UI marker per point under a
 * container, a line and tube through all points on the map, and start and finish markers through
 * the MapBoxDisplayPointSpawner on the map object. UpdateMapComponent, run from Start, must come
 * first so that spawn is found. OnCreateDataVideoSuccess reads points from the course screen and
 * OnCreateDataMap from its argument. Each clears the old markers, centers the map on the first
 * point, places start and finish, then draws. OnZoomMap re-applies the start and finish display,
 * but only after a course has loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mapbox.Unity.Map;
using Mapbox.Unity.Utilities;
using RBLib.ExtensionMethods;
using UI.Popups;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Random = UnityEngine.Random;

public class MapboxComponent : MonoBehaviour
{
    /// <summary>
    /// Null until the first load. It keeps the geometry order, so index 0 is the start and the last
    /// entry is the finish.
    /// </summary>
    List<MarkerInstance> markers;
    [SerializeField] CourseMapScreen course;
    [SerializeField] UILineRenderer lines;
    [SerializeField] LineRenderer LinesOnMap;
    [SerializeField] RectTransform container;
    [SerializeField] GameObject prefab;
    [SerializeField] MarkerData[] datas;
    [SerializeField] Texture2D startPointTexture;
    [SerializeField] Camera MapCamera;

    TubeRenderer tubeRenderer;
    [SerializeField] ControlMarker startPoint;
    [SerializeField] private Mapbox.Unity.Map.AbstractMap mapbox;
    private MapBoxDisplayPointSpawner spawn;
    /// <summary>
    /// Set by either load method. OnZoomMap ignores calls until it is true.
    /// </summary>
    private bool onCreateDataVideoSuccessState = false;

    [ContextMenu("Reload")]
    void Start()
    {
        UpdateMapComponent();
    }

    public void OnCreateDataVideoSuccess()
    {
        Debug.LogError("Mapbox OnCreateDataVideoSuccess");
        onCreateDataVideoSuccessState = true;
        ClearMarker();
        markers = new List<MarkerInstance>();
        var avgLat = 0.0;
        var avgLon = 0.0;
        var dataList = new List<MarkerData>();
        int countDataList = 0;
        double lineMinLon = 0;
        double lineMaxLon = 0;
        double lineMinLat = 0;
        double lineMaxLat = 0;
        if (course != null)
        {
            countDataList = course.CourseInfoData.GeometryList.Count;
            foreach (var item in course.CourseInfoData.GeometryList)
            {
                MarkerData markerData = new MarkerData();
                markerData.latitude = item.Latitude;
                markerData.longitude = item.Longitude;
                markerData.population = item.Altitude + "m";
                dataList.Add(markerData);
                avgLat += markerData.latitude;
                avgLon += markerData.longitude;
            }

            lineMinLon = course.CourseInfoData.GeometryList.Min(x => x.Longitude);
            lineMaxLon = course.CourseInfoData.GeometryList.Max(x => x.Longitude);
            lineMinLat = course.CourseInfoData.GeometryList.Min(x => x.Latitude);
            lineMaxLat = course.CourseInfoData.GeometryList.Max(x => x.Latitude);
        }

        // Stored in datas because DrawLine uses its length to find the last point.
        datas = dataList.ToArray();
        lines.LineThickness = 8;
        var delLong = lineMaxLon - lineMinLon;
        var delLat = lineMaxLat - lineMinLat;
        var maxDel = Mathf.Max((float) delLong, (float) delLat);

        // Uses the same ten-decimal en-US formatting as the spawner, so the latitude,longitude
        // string splits cleanly. The map is re-centered on the first point before the loop
        // projects start and finish.
        string latitude = course.CourseInfoData.GeometryList[0].Latitude.ToString("F10", new CultureInfo("en-US"));
        string longitude = course.CourseInfoData.GeometryList[0].Longitude.ToString("F10", new CultureInfo("en-US"));
        mapbox.Options.locationOptions.latitudeLongitude = latitude + "," + longitude;
        mapbox.UpdateMap();
        Debug.LogError("location: " + mapbox.Options.locationOptions.latitudeLongitude);
        int dataIndex = 0;
        Vector3 firstPoint = Vector3.zero;

        // Clearing first makes the start location entry 0 and the finish entry 1, matching the
        // spawner's marker order.
        spawn.ResetLocations();
        
        foreach (MarkerData marker in datas)
        {
            var go = Instantiate(prefab);

            go.name = marker.title;
            var rt = go.transform as RectTransform;
            // Scale is reset to one after parenting, because SetParent keeps the world scale by
            // default.
            rt.SetParent(container);
            
            go.transform.localScale = Vector3.one;

            var gmarker = new MarkerInstance();
            gmarker.data = marker;
            gmarker.gameObject = go;
            gmarker.transform = rt;

            SetText(rt, "Title", marker.title);
            SetText(rt, "Population", marker.population);

            markers.Add(gmarker);

            // Only the first and last points drive the start and finish displays. With a single
            // point, both conditions hold on the same pass, so the point is compared with itself
            // and takes the combined path.
            if (dataIndex == 0 || dataIndex == (datas.Length - 1))
            {
                var worldPosition = mapbox.GeoToWorldPosition(new Mapbox.Utils.Vector2d(gmarker.data.latitude, gmarker.data.longitude), true);

                if (dataIndex == 0)
                {
                    spawn.AddToLocations(gmarker.data.latitude, gmarker.data.longitude);
                    spawn.SetDisplayPointToPosition(worldPosition, true);
                    firstPoint = worldPosition;
                }

                if (dataIndex == (datas.Length - 1))
                {
                    // Within 5 world units, the finish location is still added, so the spawner has
                    // one entry per marker. The finish marker is hidden, and the start marker
                    // shows the combined sprite.
                    if (spawn.CheckIfStartAndFinishPointIntersect(firstPoint, worldPosition))
                    {
                        spawn.AddToLocations(gmarker.data.latitude, gmarker.data.longitude); // make sure just one point
                        spawn.HandleWhenStartAndFinishPointIntersect();
                    }
                    else
                    {
                        spawn.AddToLocations(gmarker.data.latitude, gmarker.data.longitude);
                        spawn.SetDisplayPointToPosition(worldPosition, false);    
                    }
                    
                }
            }

            dataIndex++;
        }

        // Draws the path and pushes the final start and finish coordinates to the spawner.
        UpdateMarkers();
    }

    /// <summary>
    /// Follows the same steps as OnCreateDataVideoSuccess but reads points from courseInfo, so
    /// changes to one method usually belong in both.
    /// </summary>
    public void OnCreateDataMap(CourseInfo courseInfo)
    {
        Debug.LogError("Mapbox OnCreateDataVideoSuccess");
        onCreateDataVideoSuccessState = true;
        ClearMarker();
        markers = new List<MarkerInstance>();
        var avgLat = 0.0;
        var avgLon = 0.0;
        var dataList = new List<MarkerData>();
        int countDataList = 0;
        double lineMinLon = 0;
        double lineMaxLon = 0;
        double lineMinLat = 0;
        double lineMaxLat = 0;
        if (courseInfo != null)
        {
            countDataList = courseInfo.GeometryList.Count;
            foreach (var item in courseInfo.GeometryList)
            {
                MarkerData markerData = new MarkerData();
                markerData.latitude = item.Latitude;
                markerData.longitude = item.Longitude;
                markerData.population = item.Altitude + "m";
                dataList.Add(markerData);
                avgLat += markerData.latitude;
                avgLon += markerData.longitude;
            }

            lineMinLon = courseInfo.GeometryList.Min(x => x.Longitude);
            lineMaxLon = courseInfo.GeometryList.Max(x => x.Longitude);
            lineMinLat = courseInfo.GeometryList.Min(x => x.Latitude);
            lineMaxLat = courseInfo.GeometryList.Max(x => x.Latitude);
        }

        datas = dataList.ToArray();
        lines.LineThickness = 8;
        var delLong = lineMaxLon - lineMinLon;
        var delLat = lineMaxLat - lineMinLat;
        var maxDel = Mathf.Max((float) delLong, (float) delLat);

        string latitude = courseInfo.GeometryList[0].Latitude.ToString("F10", new CultureInfo("en-US"));
        string longitude = courseInfo.GeometryList[0].Longitude.ToString("F10", new CultureInfo("en-US"));
        mapbox.Options.locationOptions.latitudeLongitude = latitude + "," + longitude;
        mapbox.UpdateMap();
        Debug.LogError("location: " + mapbox.Options.locationOptions.latitudeLongitude);
        int dataIndex = 0;
        Vector3 firstPoint = Vector3.zero;

        spawn.ResetLocations();
        
        foreach (MarkerData marker in datas)
        {
            var go = Instantiate(prefab);

            go.name = marker.title;
            var rt = go.transform as RectTransform;
            rt.SetParent(container);
            
            go.transform.localScale = Vector3.one;

            var gmarker = new MarkerInstance();
            gmarker.data = marker;
            gmarker.gameObject = go;
            gmarker.transform = rt;

            SetText(rt, "Title", marker.title);
            SetText(rt, "Population", marker.population);

            markers.Add(gmarker);

            if (dataIndex == 0 || dataIndex == (datas.Length - 1))
            {
                var worldPosition = mapbox.GeoToWorldPosition(new Mapbox.Utils.Vector2d(gmarker.data.latitude, gmarker.data.longitude), true);

                if (dataIndex == 0)
                {
                    spawn.AddToLocations(gmarker.data.latitude, gmarker.data.longitude);
                    spawn.SetDisplayPointToPosition(worldPosition, true);
                    firstPoint = worldPosition;
                }

                if (dataIndex == (datas.Length - 1))
                {
                    if (spawn.CheckIfStartAndFinishPointIntersect(firstPoint, worldPosition))
                    {
                        spawn.AddToLocations(gmarker.data.latitude, gmarker.data.longitude); // make sure just one point
                        spawn.HandleWhenStartAndFinishPointIntersect();
                    }
                    else
                    {
                        spawn.AddToLocations(gmarker.data.latitude, gmarker.data.longitude);
                        spawn.SetDisplayPointToPosition(worldPosition, false);    
                    }
                    
                }
            }

            dataIndex++;
        }

        UpdateMarkers();
    }

    /// <summary>
    /// Transform.Find with a plain name searches direct children only. A missing child or Text
    /// component leaves the marker unchanged.
    /// </summary>
    void SetText(RectTransform rt, string childName, string value)
    {
        var target = rt.Find(childName);
        if (target == null)
        {
            return;
        }
        var text = target.gameObject.GetComponent<Text>();
        if (text != null)
        {
            text.text = value;
        }
    }

    /// <summary>
    /// Destroys each marker object and empties the list but keeps the instance. A null or empty
    /// list does nothing.
    /// </summary>
    public void ClearMarker()
    {
        Debug.Log("ClearMarker: " + markers?.ToString());
        if (markers != null && markers.Count > 0)
        {
            foreach (var item in markers)
            {
                Destroy(item.gameObject);
            }

            markers.Clear();
        }
    }

    /// <summary>
    /// Runs only after a load. With at least one marker, it draws the path and overwrites the
    /// spawner's first two locations with the first and last marker coordinates. For one marker,
    /// both entries are the same point.
    /// </summary>
    void UpdateMarkers()
    {
        if (markers == null)
        {
            return;
        }

        if (markers.Count > 0)
        {
            DrawLine();
            List<Mapbox.Utils.Vector2d> points = new List<Mapbox.Utils.Vector2d>()
            {
                new Mapbox.Utils.Vector2d(markers[0].data.latitude, markers[0].data.longitude),
                new Mapbox.Utils.Vector2d(markers[markers.Count - 1].data.latitude, markers[markers.Count - 1].data.longitude)
            };
            spawn.UpdatePosMarker(points);
        }
    }

    /// <summary>
    /// Registers this component with the MapBoxPan and MapControl and caches the spawner. Both load
    /// methods and OnZoomMap depend on spawn, so this must run before them. course is required
    /// here.
    /// </summary>
    public void UpdateMapComponent()
    {
        if (mapbox != null)
        {
            mapbox.GetComponent<MapBoxPan>().mapboxComponent = this;
            spawn = mapbox.GetComponent<MapBoxDisplayPointSpawner>();
        }

        course.GetComponent<MapControl>().mapboxComponent = this;
    }

    /// <summary>
    /// Projects every marker onto the map, raised 0.1 units above it, and feeds the same positions
    /// to the LineRenderer and its TubeRenderer.
    /// </summary>
    public void DrawLine()
    {
        if (markers == null)
        {
            return;
        }

        List<Vector3> linesPositionList = new List<Vector3>();
        int dataIndex = 0;

        Vector3 firstPoint = Vector3.zero;
        foreach (var item in markers)
        {
            var worldPosition = mapbox.GeoToWorldPosition(new Mapbox.Utils.Vector2d(item.data.latitude, item.data.longitude),true);
            worldPosition.y += 0.1f;
            linesPositionList.Add(worldPosition);
            // These start and finish objects are separate from the spawner's markers. They are
            // created from CPPrefab on first need and reused on later calls.
            if (dataIndex == 0 || dataIndex == (datas.Length - 1))
            {
                if (dataIndex == 0)
                {
                    if (!STPoint)
                    {
                        STPoint = Instantiate(CPPrefab);
                    }

                    STPoint.transform.position = worldPosition;
                    firstPoint = worldPosition;
                }

                if (dataIndex == (datas.Length - 1))
                {
                    // Unlike the spawner's 5-unit test, this needs exactly equal positions to use
                    // the combined sprite textures[2] and hide the finish object. Otherwise the
                    // start object gets textures[0] and the finish object gets textures[1].
                    if (firstPoint == worldPosition)
                    {
                        STPoint.GetComponent<Checkpoint>().SetImage(textures[2]);
                        if (FSPoint)
                        {
                            FSPoint.SetActive(false);
                        }
                    }
                    else
                    {
                        STPoint.GetComponent<Checkpoint>().SetImage(textures[0]);
                        if (!FSPoint)
                        {
                            FSPoint = Instantiate(CPPrefab);
                        }

                        FSPoint.SetActive(true);
                        FSPoint.transform.position = worldPosition;
                        FSPoint.GetComponent<Checkpoint>().SetImage(textures[1]);
                    }
                }
            }

            dataIndex++;
        }

        // The TubeRenderer is looked up on the LineRenderer's object on every call and is given
        // its material.
        tubeRenderer = LinesOnMap.GetComponent<TubeRenderer>();
        LinesOnMap.positionCount = linesPositionList.Count();
        LinesOnMap.SetPositions(linesPositionList.ToArray());
        tubeRenderer.SetPositions(linesPositionList.ToArray());
        tubeRenderer.material = LinesOnMap.material;

        // MapControl gets the map camera's parent as its pivot after each draw.
        course.GetComponent<MapControl>().camPivot = MapCamera.transform.parent;
    }

    public MapControl GetMapControl()
    {
        return course.GetComponent<MapControl>();
    }

    public void OnZoomMap()
    {
        if (!onCreateDataVideoSuccessState)
        {
            return;
        }
        // Re-shows the start marker where the spawner last projected it, which also resets its
        // sprite. The overlap test then re-runs, so the finish marker is hidden or shown again
        // after the zoom.
        spawn.SetDisplayPointToPosition(spawn.StartPointDisplay.transform.position, true);
        if (spawn.CheckIfStartAndFinishPointIntersect(spawn.StartPointDisplay.transform.position, spawn.EndPointDisplay.transform.position))
        {
            spawn.HandleWhenStartAndFinishPointIntersect();
        }
        else
        {
            spawn.SetDisplayPointToPosition(spawn.EndPointDisplay.transform.position, false); 
        }
    }

    [SerializeField] GameObject CPPrefab;
    [SerializeField] GameObject STPoint;
    [SerializeField] GameObject FSPoint;
    /// <summary>
    /// DrawLine reads indexes 0 to 2, so at least three sprites are needed.
    /// </summary>
    [SerializeField] Sprite[] textures;
}
