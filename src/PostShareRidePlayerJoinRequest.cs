/*
 * Authorized share-ride join request whose request and response bodies are both empty.
 */
using Networking;

using Networking.Attributes;

using UnityEngine;

/// <summary>
/// Same base path as PostShareRidePlayerLeaveRequest; only the class type tells the two apart.
/// </summary>
[Path("api/share-ride/")]
public class PostShareRidePlayerJoinRequest : RequestBase<PostShareRidePlayerJoinRequest.PostObject, PostShareRidePlayerJoinRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [SerializeField]
    public class PostObject
    {
    }

    [SerializeField]
    public class ResponseObject
    {
    }

    public override bool IsAuthorize => true;
}
