using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Turns the view camera around the rider it is attached to. The angle is the yaw seen from the
/// rider: 0 looks at the rider's front, 180 from behind. The camera keeps its distance and height
/// and eases to the target angle; in auto rotation it keeps circling.
/// </summary>
public class CameraRotation : MonoBehaviour
{
    public readonly float FRONT_ANGLE = 0f;
    private const float REAR_ANGLE = 180f;
    // Degrees per second when easing to a target, and when circling.
    private const float TURN_SPEED = 120f;
    private const float AUTO_SPEED = 15f;

    public Action<float> RotationChange;
    // Direction of auto rotation: negative turns the other way.
    public int rotate = -1;

    private float angle = REAR_ANGLE;
    private float targetAngle = REAR_ANGLE;
    private bool isAutoRotating;
    // In the live view (room mode 5) auto rotation starts on its own once the camera is in place.
    private bool isLiveView;

    public bool IsRearView => Mathf.Abs(Mathf.DeltaAngle(angle, REAR_ANGLE)) < 1f;

    public void SetProperties(int angle, bool isLiveView)
    {
        targetAngle = angle;
        this.isLiveView = isLiveView;
    }

    public void ResetAngle(float angle)
    {
        this.angle = targetAngle = angle;
        Apply();
    }

    /// <summary>
    /// Eases to the target angle; with isAuto, circling starts afterwards in the live view.
    /// </summary>
    public IEnumerator RotateAR(bool isAuto)
    {
        while (Mathf.Abs(Mathf.DeltaAngle(angle, targetAngle)) > 0.1f)
            yield return null;
        if (isAuto && isLiveView)
            AutoRotate();
    }

    public void AutoRotate()
    {
        isAutoRotating = true;
    }

    public void StopAutoRotate()
    {
        isAutoRotating = false;
        targetAngle = angle;
    }

    /// <summary>
    /// The view moved to another rider: the camera takes its target angle at once.
    /// </summary>
    public void OnViewAddParent()
    {
        ResetAngle(targetAngle);
    }

    private void Update()
    {
        if (isAutoRotating)
            targetAngle = Mathf.Repeat(targetAngle + (rotate < 0 ? -1 : 1) * AUTO_SPEED * Time.deltaTime, 360f);
        if (Mathf.Approximately(Mathf.DeltaAngle(angle, targetAngle), 0f))
            return;
        angle = Mathf.MoveTowardsAngle(angle, targetAngle, TURN_SPEED * Time.deltaTime);
        Apply();
    }

    // Places the camera on its circle around the rider and turns it to face the rider.
    private void Apply()
    {
        var position = transform.localPosition;
        float distance = new Vector2(position.x, position.z).magnitude;
        var rotation = Quaternion.Euler(0, angle, 0);
        var onCircle = rotation * new Vector3(0, 0, -distance);
        transform.localPosition = new Vector3(onCircle.x, position.y, onCircle.z);
        transform.localRotation = rotation;
        RotationChange?.Invoke(angle);
    }
}
