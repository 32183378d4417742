/*
 * Places a perspective camera on the world z axis, or sets its field of view, once at start, so
 * that the view's height at the reference distance from the target's plane equals desiredPhotoshop
 * / 100 units.
 */
using DG.Tweening;
using RBLib.ExtensionMethods;
using UnityEngine;

[ExecuteInEditMode]
public class CameraPixelPerfect3D : MonoBehaviour
{
    public bool calculatatePositionByFieldOfView = false;
    public float desiredPhotoshop = 1280.0f;
    public bool calculatateFieldOfViewByPosition = true;
    public Transform target;
    Plane plane;
    float distance;
    public float planeDistance = 10f;

    // Start is called before the first frame update
    void Start()
    {
        CalculatePosition();
    }

    void CalculatePosition()
    {
        Camera camera = GetComponent<Camera>();

        plane.SetNormalAndPosition(target.transform.forward, target.transform.position);
        distance = plane.GetDistanceToPoint(transform.position) + planeDistance;
        if (calculatatePositionByFieldOfView)
        {
            // Example: desiredPhotoshop 1280 and field of view 60 give tan 30° ≈ 0.577 and 1280 /
            // 115.5 ≈ 11.09, so z = distance − 11.09.
            camera.transform.position = new Vector3(0, 0, -desiredPhotoshop / (200f * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad)) + distance);
        }
        if (calculatateFieldOfViewByPosition)
        {
            // Inverse of the position formula, so with both flags set the field of view comes back
            // unchanged.
            camera.fieldOfView = -Mathf.Atan(desiredPhotoshop / (camera.transform.position.z - distance) / 200) / 0.5f / Mathf.Deg2Rad;
        }
    }

}
