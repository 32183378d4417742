using Networking;

using Networking.Attributes;
 
/// <summary>
/// Starts a forgotten-password flow for the given email. It is sent without a token.
/// </summary>
[Path("api/forgot-password")]
public class PostResetPassword : RequestBase<PostResetPassword.PostObject, PostResetPassword.ResponceObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PostObject
    {
        /// <summary>
        /// json メール
        /// </summary>
        [Newtonsoft.Json.JsonProperty("email")]
        public string Email;
    }

    /// <summary>
    /// API Response data.
    /// </summary>
    [System.Serializable]
    public class ResponceObject : ResponceObjectBase
    {
    }

}
