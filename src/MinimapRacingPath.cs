/*
 * Draws two lines on the map. LinesOnMap follows a path given to LoadPath, and its last vertex can
 * track the rider; LinesOnMap2 shows the whole course in reverse order. Start waits for course
 * data, seeds LinesOnMap with the start point twice and loads the reversed course into
 * LinesOnMap2. LoadPath and LoadOverviewPath replace the stored point lists, while UpdatePath and
 * UpdateOverviewPath move a line's last vertex. UpdateMarkers rebuilds both lines from the stored
 * points whenever the map updates, so they stay aligned after pans and zooms.
 */
using UniRx.Async;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MinimapRacingPath : MonoBehaviour
{
    List<GeometryInfo> markers = new List<GeometryInfo>();
    List<GeometryInfo> overviewPathMarkers = new List<GeometryInfo>();
    /// <summary>
    /// Set by UpdatePath and cleared by LoadPath; while it is set, UpdateMarkers draws the rider in
    /// place of the path's last point.
    /// </summary>
    bool hasRiderPosition;
    double riderLng;
    double riderLat;
    [SerializeField] BaseMapComponent baseMapComponent;
    OnlineMaps map;
    OnlineMapsTileSetControl control;
    private Material lineMaterial;
    public static readonly int _RepeatCount = Shader.PropertyToID("_RepeatCount");
    private async void Start()
    {
        map = OnlineMaps.instance;
        control = OnlineMapsTileSetControl.instance;
        map.OnMapUpdated += UpdateMarkers;
        // Read before the await, so baseMapComponent must already have LinesOnMap assigned.
        lineMaterial = baseMapComponent.LinesOnMap.material;
        await UniTask.WaitUntil(() => RuntimeData.courseInfo != null);
        List<GeometryInfo> dic = new List<GeometryInfo>();
        dic.Add(RuntimeData.courseInfo.GeometryList[0]);
        // Two copies of the first point give a two-vertex line, so UpdatePath has a last vertex to
        // move that is not the first.
        dic.Add(RuntimeData.courseInfo.GeometryList[0]);
        LoadPath(dic);

        // Select plus ToList builds a new list, so the reversal leaves GeometryList as it was; the
        // course start becomes the last vertex.
        List<GeometryInfo> overviewPath = RuntimeData.courseInfo.GeometryList.Select(x => x).Reverse().ToList();
        LoadOverviewPath(overviewPath);
    }

    /// <summary>
    /// Updates markers positions.
    /// </summary>
    void UpdateMarkers()
    {
        List<Vector3> markerpositions = new List<Vector3>();
        foreach (var m in markers)
        {
            Vector3 wordPosition = control.GetWorldPosition(m.Longitude, m.Latitude);
            // Every vertex uses y = 5, whatever height GetWorldPosition returns.
            markerpositions.Add(new Vector3(wordPosition.x, 5, wordPosition.z));
        }
        if (hasRiderPosition && markerpositions.Count > 0)
        {
            Vector3 riderPosition = control.GetWorldPosition(riderLng, riderLat);
            // Without this, the rebuild would snap the tip back to the stored last point and drop
            // the rider from the line until the next UpdatePath.
            markerpositions[markerpositions.Count - 1] = new Vector3(riderPosition.x, 5, riderPosition.z);
        }
        baseMapComponent.LinesOnMap.positionCount = markerpositions.Count;
        baseMapComponent.LinesOnMap.SetPositions(markerpositions.ToArray());

        List<Vector3> overviewMakerPositions = new List<Vector3>();
        foreach (var m in overviewPathMarkers)
        {
            Vector3 wordPosition = control.GetWorldPosition(m.Longitude, m.Latitude);
            overviewMakerPositions.Add(new Vector3(wordPosition.x, 5, wordPosition.z));
        }
        baseMapComponent.LinesOnMap2.positionCount = overviewMakerPositions.Count;
        baseMapComponent.LinesOnMap2.SetPositions(overviewMakerPositions.ToArray());
    }

    /// <summary>
    /// Creates markers.
    /// </summary>
    public void LoadPath(List<GeometryInfo> paths)
    {
        if (paths != null)
        {
            // Keeps the caller's list itself, not a copy, for later rebuilds.
            markers = paths;
            hasRiderPosition = false;
            List<Vector3> markerpositions = new List<Vector3>();
            foreach (var m in markers)
            {
                Vector3 wordPosition = control.GetWorldPosition(m.Longitude, m.Latitude);
                markerpositions.Add(new Vector3(wordPosition.x, 5, wordPosition.z));
            }

            baseMapComponent.LinesOnMap.positionCount = markerpositions.Count;
            baseMapComponent.LinesOnMap.SetPositions(markerpositions.ToArray());

            // The line material's repeat count follows the number of points.
            lineMaterial.SetRepeatCount(paths.Count);
        }
    }

    public void LoadOverviewPath(List<GeometryInfo> paths)
    {
        if (paths != null)
        {
            overviewPathMarkers = paths;
            List<Vector3> markerpositions = new List<Vector3>();
            foreach (var m in overviewPathMarkers)
            {
                Vector3 wordPosition = control.GetWorldPosition(m.Longitude, m.Latitude);
                markerpositions.Add(new Vector3(wordPosition.x, 5, wordPosition.z));
            }

            baseMapComponent.LinesOnMap2.positionCount = markerpositions.Count;
            baseMapComponent.LinesOnMap2.SetPositions(markerpositions.ToArray());
        }
    }


    public void UpdatePath(double lng, double lat)
    {
        Vector3 worldPoint = control.GetWorldPosition(lng, lat);
        Vector3 wordPosition = new Vector3(worldPoint.x, 5, worldPoint.z);
        // Stored so that UpdateMarkers can redraw the rider after the map moves.
        riderLng = lng;
        riderLat = lat;
        hasRiderPosition = true;
        if (baseMapComponent.LinesOnMap.positionCount <= 1)
        {
            baseMapComponent.LinesOnMap.SetPosition(baseMapComponent.LinesOnMap.positionCount, wordPosition);
            return;
        }
        // Only the last vertex moves; the earlier vertices stay at the loaded points.
        baseMapComponent.LinesOnMap.SetPosition(baseMapComponent.LinesOnMap.positionCount - 1, wordPosition);
    }

    public void UpdateOverviewPath(double lng, double lat)
    {
        Vector3 wordPosition = control.GetWorldPosition(lng, lat);
        if (baseMapComponent.LinesOnMap.positionCount <= 0)
        {
            return;
        }
        // The last vertex of the reversed overview line is the course's first point; UpdateMarkers
        // restores it from overviewPathMarkers on the next map update.
        baseMapComponent.LinesOnMap2.SetPosition(baseMapComponent.LinesOnMap2.positionCount - 1, wordPosition);
    }
}
