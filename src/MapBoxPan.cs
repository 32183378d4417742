/*
 * Pans and zooms a Mapbox AbstractMap from mouse, keyboard and touch input, and asks a
 * MapboxComponent to redraw its line as the map changes. LateUpdate redraws the line every frame,
 * then waits for the map's OnInitialized event. While CanDrag is true it sends touch input to
 * HandleTouch and everything else to HandleMouseAndKeyBoard. Both routes end in the zoom and pan
 * helpers, which compute a new centre or zoom and call UpdateMap. Drags are tracked across frames
 * in _origin, _mousePosition and _shouldDrag, and the world-space drag delta becomes a
 * latitude/longitude change via meters or degrees depending on _useDegreeMethod.
 */
using System;
using Mapbox.Unity.Map;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

public class MapBoxPan : MonoBehaviour
{
    [SerializeField]
    [Range(1, 20.0f)]
    public float _panSpeed = 1f;

    [SerializeField]
    private float _zoomSpeed = 0.25f;

    [SerializeField]
    public Camera _referenceCamera;

    [SerializeField]
    AbstractMap _mapManager;

    [SerializeField]
    bool _useDegreeMethod;

    Vector3 _origin;
    Vector3 _mousePosition;
    Vector3 _mousePositionPrevious;

    bool _shouldDrag;
    bool _isInitialized;

    bool isDrag;
    bool isZoom;
    bool isRotate;

    public bool CanDrag { get; set; }

    void Awake ()
    {
        // With no camera assigned, the camera on this same GameObject is used; if there is none,
        // an error is logged.
        if (null == _referenceCamera)
        {
            _referenceCamera = this.GetComponent<Camera>();
            if (null == _referenceCamera)
            {
                Debug.LogErrorFormat("{0}: reference camera not set", this.GetType().Name);
            }
        }

        // Input handling in LateUpdate starts only after this flag is set by the map's
        // OnInitialized event.
        _mapManager.OnInitialized += () =>
        {
          
            _isInitialized = true;
        };
    }

    void LateUpdate ()
    {
        // Redrawn every frame, even before the map is initialized and while dragging is disabled.
        if (mapboxComponent)
        {
            mapboxComponent.DrawLine();
        }

        if (!_isInitialized)
        {
            return;
        }

        if (CanDrag)
        {
            // Touch handling is used only on touch-capable devices with at least one active touch;
            // otherwise the scroll wheel, axes and mouse drag are read.
            if (Input.touchSupported && Input.touchCount > 0)
            {
                HandleTouch();
            }
            else
            {
                HandleMouseAndKeyBoard();
            }
     
        }
        else
        {
            // Clearing the flag while dragging is disabled makes the next enabled drag start from
            // a fresh origin.
            _shouldDrag = false;
        }
           
    }


    void HandleMouseAndKeyBoard()
    {
        float zoom = 0;
        // Read and applied every frame; a zero value leaves the zoom alone because the helper acts
        // only on a change.
        zoom = Input.GetAxis("Mouse ScrollWheel");

        ZoomMapUsingTouchOrMouse(zoom);
        float xMove = Input.GetAxis("Horizontal");
        float zMove = Input.GetAxis("Vertical");

        PanMapUsingKeyBoard(xMove, zMove);
        PanMapUsingTouchOrMouse();
    }

    void HandleTouch()
    {
        float zoomFactor = 0.0f;
        var touchCount = Input.touchCount;
        switch (touchCount)
        {
            // One finger pans and clears the zoom/rotate flags, two fingers only zoom, and three
            // or more end any drag.
            case 1:
                {
                    PanMapUsingTouchOrMouse();
                    isRotate = false;
                    isZoom = false;
                }
                break;
            case 2:
                {
                
                    // Store both touches.
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);
                    // Find the position in the previous frame of each touch.
                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                    // Find the magnitude of the vector (the distance) between the touches in each frame.
                    float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
                    // Pinch change in pixels times 0.01, e.g. fingers moving 40 px farther apart
                    // give 0.4, which becomes 0.1 zoom at the default _zoomSpeed of 0.25.
                    zoomFactor = 0.01f * (touchDeltaMag - prevTouchDeltaMag);
                    ZoomMapUsingTouchOrMouse(zoomFactor);
                }
                break;
            default:
                _shouldDrag = false;
                break;
        }
    }


    /// <summary>
    /// Adds the scaled factor to the current zoom and clamps it to 0–21. Only when that differs
    /// from the current zoom is it narrowed to 7–18 and applied. Example: zoom 12 and scroll 0.1
    /// give 12.025. From 18, zooming in gives 18.025, which differs and is clamped back to 18 and
    /// reapplied.
    /// </summary>
    void ZoomMapUsingTouchOrMouse(float zoomFactor)
    {
        float zoom = _mapManager.Zoom + (zoomFactor * _zoomSpeed);
        zoom = Mathf.Max(0.0f, Mathf.Min(zoom, 21.0f));

        if (Math.Abs(zoom - _mapManager.Zoom) > 0)
        {
            if (zoom < 7)
            {
                zoom = 7;
            }
            else if (zoom > 18)
            {
                zoom = 18;
            }
            // Keeps the current centre; only the zoom changes.
            _mapManager.UpdateMap(_mapManager.CenterLatitudeLongitude, zoom);

            if (mapboxComponent)
            {
                // Redraw follows UpdateMap so the line uses the new zoom.
                mapboxComponent.OnZoomMap();
                mapboxComponent.DrawLine();
            }
        }
    }

    void PanMapUsingKeyBoard(float xMove, float zMove)
    {
        if (Math.Abs(xMove) > 0 || Math.Abs(zMove) > 0)
        {
            // Step size scales with the tile size in degrees at the centre latitude and current
            // whole zoom, so the step shrinks as the map zooms in.
            var latLongDeltaCoeff = _panSpeed * Conversions.GetTileScaleInDegrees((float)_mapManager.CenterLatitudeLongitude.x, _mapManager.AbsoluteZoom);
            // Vertical input shifts latitude by 0.2 of the coefficient and horizontal shifts
            // longitude by 0.4; both are subtracted, so a positive axis value lowers that
            // coordinate.
            Vector2d latLongDelta = new Vector2d(_mapManager.CenterLatitudeLongitude.x - (zMove * latLongDeltaCoeff * 0.2f), _mapManager.CenterLatitudeLongitude.y - (xMove * latLongDeltaCoeff * 0.4f));
            _mapManager.UpdateMap(latLongDelta, _mapManager.Zoom);

            if (mapboxComponent)
            {
                mapboxComponent.DrawLine();
            }
        }
    }

    public MapboxComponent mapboxComponent = null;
    void PanMapUsingTouchOrMouse ()
    {
        if (_useDegreeMethod)
        {
            UseDegreeConversion();
        }
        else
        {
            UseMeterConversion();
        }
    }

    /// <summary>
    /// Pans by turning the world-space drag vector into meters and then into a latitude/longitude
    /// offset added to the centre.
    /// </summary>
    private void UseMeterConversion ()
    {
        // Releasing the right button only logs the geo coordinate under the cursor.
        if (Input.GetMouseButtonUp(1))
        {
            var pressPosition = Input.mousePosition;
            // The camera's local height is used as the screen-point depth, placing the converted
            // point that far in front of the camera.
            pressPosition.z = this._referenceCamera.transform.localPosition.y;
            var worldPosition = _referenceCamera.ScreenToWorldPoint(pressPosition);
            var latLong = _mapManager.WorldToGeoPosition(worldPosition);
            Debug.Log("Latitude: " + latLong.x.ToString() + " Longitude: " + latLong.y.ToString());
        }

        if (Input.GetMouseButton(0))
        {
            if (CanDrag || EventSystem.current.IsPointerOverGameObject())
            {
                var pointerPosition = Input.mousePosition;
                pointerPosition.z = this._referenceCamera.transform.localPosition.y;

                _mousePosition = _referenceCamera.ScreenToWorldPoint(pointerPosition);

                // On a drag's first frame the origin equals the press point, so the first delta is
                // zero.
                if (!_shouldDrag)
                {
                    _shouldDrag = true;
                    _origin = _referenceCamera.ScreenToWorldPoint(pointerPosition);
                }
            }
            else
            {
                _shouldDrag = false;
            }
        }
        else
        {
            _shouldDrag = false;
        }

        if (_shouldDrag)
        {
            // Delta is origin minus the current pointer, so the centre moves opposite to the
            // pointer.
            var mouseDifference = _origin - _mousePosition;

            if (Mathf.Abs(mouseDifference.x) > 0.0f || Mathf.Abs(mouseDifference.y) > 0.0f)
            {
                var changeValue = _origin - _mousePosition;
                if (Mathf.Abs(changeValue.x) > 0.0f || Mathf.Abs(changeValue.z) > 0.0f)
                {
                    if (null != _mapManager)
                    {
                        // Meters per world unit: tile size in meters at latitude 0 and the current
                        // zoom, times _panSpeed, over the tile size in world units.
                        var worldDistanceChanged = _panSpeed * Conversions.GetTileScaleInMeters(0, _mapManager.AbsoluteZoom) / _mapManager.UnityTileSize;
                        // The delta's x becomes the meter x and its z the meter y before
                        // MetersToLatLon; the result is added to the current centre.
                        var latLongChanged = Conversions.MetersToLatLon(new Vector2d(changeValue.x * worldDistanceChanged, changeValue.z * worldDistanceChanged));

                        var latlongNew = _mapManager.CenterLatitudeLongitude + latLongChanged;
                        _mapManager.UpdateMap(latlongNew, _mapManager.Zoom);

                    }

                }

                // Resetting the origin makes each frame apply only that frame's movement.
                _origin = _mousePosition;
            }
            else
            {
                // When there was no movement, returning here also skips the line redraw below.
                if (CanDrag || EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }
                _origin = _mousePosition;
                _mapManager.UpdateMap();
            }

            if (mapboxComponent)
            {
                mapboxComponent.DrawLine();
            }
        }
    }


    /// <summary>
    /// Same drag flow as UseMeterConversion, but the delta goes straight to degrees and is applied
    /// only when the pointer moved since _mousePositionPrevious.
    /// </summary>
    private void UseDegreeConversion ()
    {
        if (Input.GetMouseButton(0))
        {
            if (CanDrag || EventSystem.current.IsPointerOverGameObject())
            {
                var pointerPosition = Input.mousePosition;
                pointerPosition.z = this._referenceCamera.transform.localPosition.y;

                _mousePosition = _referenceCamera.ScreenToWorldPoint(pointerPosition);

                if (!_shouldDrag)
                {
                    _shouldDrag = true;
                    _origin = _referenceCamera.ScreenToWorldPoint(pointerPosition);
                }
            }
            else
            {
                _shouldDrag = false;
            }
        }
        else
        {
            _shouldDrag = false;

        }

        if (_shouldDrag)
        {

            var diffChange = _mousePositionPrevious - _mousePosition;
            if (Mathf.Abs(diffChange.x) > 0.0f || Mathf.Abs(diffChange.y) > 0.0f)
            {
                _mousePositionPrevious = _mousePosition;

                var changeValue = _origin - _mousePosition;
                if (Mathf.Abs(changeValue.x) > 0.0f || Mathf.Abs(changeValue.z) > 0.0f)
                {
                    if (null != _mapManager)
                    {
                        // Degrees per world unit: tile size in degrees at the centre latitude and
                        // zoom, times _panSpeed, over the Unity tile size.
                        var latlongDeltaCoeff = _panSpeed * Conversions.GetTileScaleInDegrees((float)_mapManager.CenterLatitudeLongitude.x, _mapManager.AbsoluteZoom) / _mapManager.UnityTileSize;
                        // The delta's z is added to latitude and its x to longitude.
                        var latlongNew = new Vector2d(_mapManager.CenterLatitudeLongitude.x + (changeValue.z * latlongDeltaCoeff), _mapManager.CenterLatitudeLongitude.y + (changeValue.x * latlongDeltaCoeff));
                        _mapManager.UpdateMap(latlongNew, _mapManager.Zoom);
                    }
                }

                _origin = _mousePosition;
            }
            else
            {
                if (CanDrag || EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }

                // Both reference points are synced to the pointer so the next movement is measured
                // from here.
                _mousePositionPrevious = _mousePosition;
                _origin = _mousePosition;
            }

            if (mapboxComponent)
            {
                mapboxComponent.DrawLine();
            }

        }
    }


  

    private Plane _groundPlane = new Plane(Vector3.up, 0);
    /// <summary>
    /// Intersects the ray with the horizontal plane at y = 0; a ray parallel to it or pointing away
    /// gives Vector3.zero, which looks the same as a real hit at the origin.
    /// </summary>
    Vector3 getGroundPlaneHitPoint(Ray ray)
    {
        var distance = 0f;
        if (_groundPlane.Raycast(ray, out distance))
            return ray.GetPoint(distance);

        return Vector3.zero;
    }
    private Vector2 preTouch = Vector2.zero;


    Vector2 preTouchL = Vector2.zero;
    Vector2 preTouchR = Vector2.zero;
}
