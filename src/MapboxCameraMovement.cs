/*
 * Moves this rig transform over a Mapbox map from input in each LateUpdate. With touch, one finger
 * takes the mouse path, and two fingers zoom along the transform's forward axis by the change in
 * pinch distance. The mouse path drags: the world point under the cursor when the drag starts is
 * the anchor, and the rig is placed to keep it under the cursor. Keyboard axes or the scroll wheel
 * while idle only refresh the map.
 */
using System;
using Mapbox.Unity.Map;
using UnityEngine;
using UnityEngine.EventSystems;

public class MapboxCameraMovement : MonoBehaviour
{
    [SerializeField] private AbstractMap _map;
    [SerializeField] private float _panSpeed = 20.0f;
    [SerializeField] private float _zoomSpeed = 50.0f;

    [SerializeField] private Camera _referenceCamera;
    private Quaternion _originalRotation;
    private Vector3 _origin;
    private Vector3 _delta;
    private bool _shouldDrag;
    public bool isPointerExit = true;


    private void HandleTouch() //Pinch in and pinch out are the zoom in zoom out gesture
    {
        float zoomFactor = 0.0f;
        switch (Input.touchCount)
        {
            case 1:
                Debug.LogError("1");
                HandleMouseAndKeyBoard();
                break;
            case 2:
                Debug.LogError("2");
                Touch zero = Input.GetTouch(0);
                Touch one = Input.GetTouch(1);
                Vector2 zeroPrevious = zero.position - zero.deltaPosition;
                Vector2 onePrevious = one.position - one.deltaPosition;
                float oldTouchDistance = Vector2.Magnitude(zeroPrevious - onePrevious);
                float currentTouchDistance = Vector2.Magnitude(zero.position - one.position);
                // Example: fingers moving from 100 to 140 pixels apart give 0.05 * 40 = 2, and
                // times _zoomSpeed 50 that moves the rig 100 units forward. Pinching together
                // gives a negative value and moves it back.
                zoomFactor = 0.05f * (currentTouchDistance - oldTouchDistance);
                ZoomMapUsingTouchOrMouse(zoomFactor);
                break;
        }
    }

    private void ZoomMapUsingTouchOrMouse(float zoomFactor)
    {
        float t = zoomFactor * _zoomSpeed;
        transform.localPosition += transform.forward * t;
    }

    private void HandleMouseAndKeyBoard()
    {
        // Get the left mouse button
        if (Input.GetMouseButton(0))
        {
            // Dragging is refused when the pointer has left and is not over any UI object. This
            // also ends a drag already in progress.
            if (isPointerExit && !EventSystem.current.IsPointerOverGameObject())
            {
                _shouldDrag = false;
            }
            else
            {
                Vector3 mousePos = Input.mousePosition;
                // Projects the cursor at a depth equal to the camera's local height. The y
                // component of the offset is then zeroed, so only horizontal movement is kept.
                mousePos.z = _referenceCamera.transform.localPosition.y;
                _delta = _referenceCamera.ScreenToWorldPoint(mousePos) - _referenceCamera.transform.localPosition;
                _delta.y = 0f;
                // The anchor is captured only on the first frame of a drag and kept until the
                // button is released.
                if (!_shouldDrag)
                {
                    _shouldDrag = true;
                    _origin = _referenceCamera.ScreenToWorldPoint(mousePos);
                }
            }
        }
        else
        {
            _shouldDrag = false;
        }

        if (_shouldDrag == true)
        {
            Vector3 targetPos = _origin - _delta;
            targetPos.y = transform.localPosition.y;
            transform.localPosition = targetPos;
        }
        else
        {
            // While idle, the map refreshes only when the pointer has not exited and is over a UI
            // object.
            if (isPointerExit || !EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            // Refresh the map when there is keyboard or mousewheel input
            float horInput = Input.GetAxis("Horizontal");
            float verInput = Input.GetAxis("Vertical");
            float scrollInput = Input.GetAxis("Mouse ScrollWheel") * _zoomSpeed;
            if (!Mathf.Approximately(horInput, 0) || !Mathf.Approximately(scrollInput, 0) ||
                !Mathf.Approximately(verInput, 0))
            {
                _map.UpdateMap();
            }
        }
    }

    void Awake()
    {
        // Save the original rotation
        _originalRotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);

        // If we don't have an assigned camera, let's get the camera on this object
        if (_referenceCamera == null)
        {
            // Falls back to a Camera on this object and throws if there is none. The map likewise
            // falls back to the first AbstractMap in the scene.
            _referenceCamera = GetComponent<Camera>();
            if (_referenceCamera == null)
                throw new Exception("You must have a reference camera assigned!");
        }

        // If we don't have an assigned map, let's get the first one in the scene
        if (_map == null)
        {
            _map = FindObjectOfType<AbstractMap>();
            if (_map == null)
                throw new Exception("You must have a reference map assigned!");
        }
    }

    void LateUpdate()
    {
        // Support for mobile
        if (Input.touchSupported && Input.touchCount > 0)
            HandleTouch();
        else
            HandleMouseAndKeyBoard();
    }
}
