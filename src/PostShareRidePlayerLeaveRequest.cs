using Networking;

using Networking.Attributes;

using UnityEngine;

/// <summary>
/// This uses the same path as the join request, and the class type is the only thing that tells the
/// two apart.
/// </summary>
[Path("api/share-ride/")]
public class PostShareRidePlayerLeaveRequest : RequestBase<PostShareRidePlayerLeaveRequest.PostObject, PostShareRidePlayerLeaveRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [SerializeField]
    public class PostObject
    {
    }

    /// <summary>
    /// SerializeField here marks a class, not a field, so it has no effect on serialization.
    /// </summary>
    [SerializeField]
    public class ResponseObject
    {
    }

    /// <summary>
    /// This request is authorized, so it cannot be sent before login.
    /// </summary>
    public override bool IsAuthorize => true;
}
