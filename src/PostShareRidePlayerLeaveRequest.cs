using Networking;

using Networking.Attributes;

using UnityEngine;

/// <summary>
/// Posts to the share-ride base path, to which the caller adds "{id}/players/leave" (the join request
/// gets "{id}/players/join").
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
