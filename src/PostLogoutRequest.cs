using Networking;

using Networking.Attributes;

/// <summary>
/// Ends the session on the server. The body and the response are both empty, and only the token
/// identifies the player.
/// </summary>
[Path("api/logout")]
public class PostLogoutRequest : RequestBase<PostLogoutRequest.PostObject, PostLogoutRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PostObject
    {
    }

    /// <summary>
    /// API Response data.
    /// </summary>
    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }

    /// <summary>
    /// This needs the current access token, so clear the local tokens only after it has been sent.
    /// </summary>
    public override bool IsAuthorize => true;
}
