/*
 * Keeps a camera at a fixed height above the map's terrain at its center, re-reading the elevation
 * every frame.
 */
using Mapbox.Unity.Map;
using UnityEngine;

public class SetCameraHeight : MonoBehaviour
{
    [SerializeField]
    AbstractMap _map;

    [SerializeField]
    Camera _referenceCamera;

    [SerializeField]
    float _cameraOffset = 100.0f;

    void Start()
    {
        // Unassigned references fall back to the first AbstractMap and Camera found in the scene.
        if(_map == null)
        {
            _map = FindObjectOfType<AbstractMap>();
        }

        if (_referenceCamera == null)
        {
            _referenceCamera = FindObjectOfType<Camera>();
        }
    }

    void Update()
    {
        Vector3 pos = _referenceCamera.transform.position;
        // An elevation of 250 plus the default offset of 100 gives y = 350, and x and z are left
        // unchanged.
        pos.y = (_map.QueryElevationInMetersAt(_map.CenterLatitudeLongitude) + _cameraOffset);
        _referenceCamera.transform.position = pos;
    }
}
