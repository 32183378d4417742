/*
 * Keeps a start marker and a finish marker on the map and re-projects them every frame from stored
 * geographic coordinates. Start creates both markers hidden on the Map layer and registers them in
 * order, so spawned object i follows location i. Callers reset and refill the location list, or
 * overwrite it with UpdatePosMarker, and then show each marker at a world position. When the two
 * positions are closer than 5 units, the finish marker is hidden and the start marker shows the
 * combined sprite.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mapbox.Unity.Map;
using Mapbox.Unity.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

public class MapBoxDisplayPointSpawner : MonoBehaviour
{
    [SerializeField] AbstractMap _map;
    List<Mapbox.Utils.Vector2d> _locations;
    [SerializeField] Checkpoint _checkpointPrefab;

    private Checkpoint startPointDisplay;
    private Checkpoint endPointDisplay;

    [SerializeField] Sprite STPoint;
    [SerializeField] Sprite FSPoint;
    [SerializeField] Sprite StartAndFinishPoint;

    private const string StartPointText = "S";
    private const string EndPointText = "F";
    private const string SamePositionPointText = "SF";

    private const float StartAndFinishPointMinimumDistance = 5f;

    public Checkpoint StartPointDisplay
    {
        get => startPointDisplay;
        set => startPointDisplay = value;
    }

    public Checkpoint EndPointDisplay
    {
        get => endPointDisplay;
        set => endPointDisplay = value;
    }
    
    void Start()
    {
        var newCT = CreateCheckpoint(Vector3.zero);
        newCT.SetImage(STPoint);
        newCT.IsStartPoint = true;
        startPointDisplay = newCT;
        startPointDisplay.name = "StartPointDisplay";

        var newCT2 = CreateCheckpoint(Vector3.zero);
        newCT2.SetImage(FSPoint);
        endPointDisplay = newCT2;
        endPointDisplay.name = "EndPointDisplay";

        _locations = new List<Mapbox.Utils.Vector2d>();
    }

    public void ResetLocations()
    {
        _locations.Clear();
    }

    public void AddToLocations(double lat, double lon)
    {
        // Ten decimals under en-US formatting keep a dot as the decimal mark, so the comma between
        // latitude and longitude is the only comma in the string handed to StringToLatLon.
        var latNew = lat.ToString("F10", new CultureInfo("en-US"));
        var lonNew = lon.ToString("F10", new CultureInfo("en-US"));
        var newValue = latNew + "," + lonNew;
        _locations.Add(Conversions.StringToLatLon(newValue));
    }

    [SerializeField] float _spawnScale = 1.0f;

    List<GameObject> _spawnedObjects = new List<GameObject>();

    private void Update()
    {
        // Skips the frame until every spawned object has a location. With both markers created in
        // Start, that means at least two locations.
        if (_locations.Count < _spawnedObjects.Count)
        {
            return;
        }
        int count = _spawnedObjects.Count;
        for (int i = 0; i < count; i++)
        {
            var spawnedObject = _spawnedObjects[i];
            var location = _locations[i];
            // Projecting every frame keeps markers on their coordinates after pans and zooms.
            // Index 0 is the start marker and index 1 the finish marker.
            spawnedObject.transform.localPosition = _map.GeoToWorldPosition(location, true);
            spawnedObject.transform.localScale = new Vector3(_spawnScale, _spawnScale, _spawnScale);
        }
    }

    public void UpdatePosMarker(List<Mapbox.Utils.Vector2d> points)
    {
        // Overwrites existing entries in place and appends the rest, so the list never shrinks.
        // Example: two points on a one-entry list replace entry 0 and add entry 1.
        for (int i = 0; i < points.Count; i++)
        {
            if (_locations.Count > i)
            {
                _locations[i] = points[i];
            }
            else
            {
                _locations.Add(points[i]);
            }
        }
    }

    public void SetDisplayPointToPosition(Vector3 position, bool isStartPoint)
    {
        if (isStartPoint)
        {
            startPointDisplay.SetImage(STPoint);
            SetGameObjectPosition(startPointDisplay.gameObject, position);
        }
        else
        {
            endPointDisplay.SetImage(FSPoint);
            SetGameObjectPosition(endPointDisplay.gameObject, position);
        }
    }

    private Checkpoint CreateCheckpoint(Vector3 position)
    {
        var checkpoint = Instantiate(_checkpointPrefab);
        checkpoint.transform.position = position;

        // Only the root and its direct children get the Map layer. Deeper descendants keep the
        // layer they had.
        var layer = LayerMask.NameToLayer("Map");
        var checkpointGameObject = checkpoint.gameObject;
        checkpointGameObject.layer = layer;
        // Markers stay hidden until SetGameObjectPosition activates them.
        checkpointGameObject.SetActive(false);

        foreach (Transform childTransform in checkpointGameObject.transform)
        {
            childTransform.gameObject.layer = layer;
        }

        _spawnedObjects.Add(checkpointGameObject);
        return checkpoint;
    }

    private void SetGameObjectPosition(GameObject target, Vector3 position)
    {
        target.SetActive(true);
        target.transform.position = position;
    }

    public void HandleWhenStartAndFinishPointIntersect()
    {
        endPointDisplay.gameObject.SetActive(false);
        startPointDisplay.SetImage(StartAndFinishPoint);
    }

    public bool CheckIfStartAndFinishPointIntersect(Vector3 startPoint, Vector3 endPoint)
    {
        // Example: positions 3 units apart return true, and 5 or more units apart return false.
        return Vector3.Distance(startPoint, endPoint) < StartAndFinishPointMinimumDistance;
    }
}
