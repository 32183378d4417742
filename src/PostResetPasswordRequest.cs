using Networking;

using Networking.Attributes;

/// <summary>
/// This points at the login path and reuses the login body and response types, so the nested empty
/// classes here are not what gets sent.
/// </summary>
[Path("api/login")]
public class PostResetPasswordRequest : RequestBase<PostLoginRequest.PostObject, PostLoginRequest.ResponseObject>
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
}
