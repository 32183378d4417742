/*
 * Verifies the game token with an empty body and reads back a success flag; unlike most requests
 * here, it does not override IsAuthorize.
 */
using Networking;

using Networking.Attributes;

[Path("api/verify-game")]
public class PostTokenVerifyRequest : RequestBase<PostTokenVerifyRequest.PostObject, PostTokenVerifyRequest.ResponceObject>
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
    public class ResponceObject : ResponceObjectBase
    {
        /// <summary>
        /// Stays false when the reply omits "success".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("success")]
        public bool Success;
    }

}
