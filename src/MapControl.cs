/*
 * Moves a camera pivot across the map from mouse or single-touch input while CanDrag is set, and
 * asks a MapboxComponent to redraw its line after horizontal movement. Awake takes the camera from
 * the pivot's children and exposes it as MapCamera.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapControl : MonoBehaviour {

    public Transform camPivot;

    public MapboxComponent mapboxComponent;
    private Vector3 oldPos;
    private Vector3 newPos;
    private Camera _mapCamera;

    public Camera MapCamera { 
        get => _mapCamera; 
        set => _mapCamera = value; 
    }

    public bool CanDrag = false;

    void Awake () {

        _mapCamera = camPivot.GetComponentInChildren<Camera>();
    }

    void Update () {
        if (Input.GetMouseButton(1))
        {
            if (camPivot)
            {
                Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA");
            }
           
        }

        if(CanDrag)
        {
            // Panning reads the Mouse X and Mouse Y axes even when triggered by a touch.
            if (Input.GetMouseButton(0) || Input.touchCount == 1)
            {
                if (camPivot)
                {
                    Debug.Log("CCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCC");
                    UpdateCameraPan();
                }
            }
        }
          
    }

    /// <summary>
    /// Turns the pivot about its Y axis by the horizontal mouse axis scaled to 300 degrees per
    /// second of input.
    /// </summary>
    void UpdateCamera()
    {
        var rotateX = Input.GetAxis("Mouse X") * 300 * Time.deltaTime;
       
        float rotation = camPivot.rotation.y;
       
        if (rotation >= 180)
        {
            rotation = -180;

        }
        else if (rotation <= -180)
        {
            rotation = 180;
        }
        rotation += rotateX;

        camPivot.Rotate(0, rotateX, 0);

        if (rotateX != 0)
        {
            if (mapboxComponent)
            {
                mapboxComponent.DrawLine();
            }
        }
    }

    void UpdateCameraPan()
    {
        var rotateX = Input.GetAxis("Mouse X") * 300 * Time.deltaTime;
        var rotateY = Input.GetAxis("Mouse Y") * 300 * Time.deltaTime;

        // Moves in the pivot's local space by a quarter of the scaled axes, negated; e.g. Mouse X
        // 0.5 at 0.016 s per frame gives 2.4, moving the pivot 0.6 units along local -X.
        camPivot.Translate(-rotateX/4,0, -rotateY/4);

        // Only horizontal movement triggers a redraw.
        if (rotateX != 0)
        {
            if (mapboxComponent)
            {
                mapboxComponent.DrawLine();
            }
        }
    }
}
