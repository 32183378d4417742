using Networking;

using Networking.Attributes;

/// <summary>
/// Exchanges email and password for an access token and a refresh token. It does not override
/// IsAuthorize, so it is sent without a token.
/// </summary>
[Path("api/login")]
public class PostLoginRequest : RequestBase<PostLoginRequest.PostObject, PostLoginRequest.ResponseObject>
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

        /// <summary>
        /// パスワード
        /// </summary>
        [Newtonsoft.Json.JsonProperty("password")]
        public string Password;
    }

    /// <summary>
    /// API Response data.
    /// </summary>
    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
        /// <summary>
        /// api 利用するアクセストークン
        /// </summary>
        [Newtonsoft.Json.JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// リフレッシュトークン
        /// </summary>
        [Newtonsoft.Json.JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }

}
