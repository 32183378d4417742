using System;
using UnityEngine;

/// <summary>
/// A camera set-up: the camera's rotation and position and the point it looks at.
/// </summary>
[Serializable]
public class RotationBehaviorProperties
{
    public Vector3 cameraRot;
    public Vector3 cameraPosition;
    public Vector3 viewPosition;
}
