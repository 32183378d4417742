using Networking;

using Networking.Attributes;

/// <summary>
/// Buys an avatar by id. The purchase is charged to the player identified by the token.
/// </summary>
[Path("api/players/buy-avatar")]
public class PutBuyAvatarRequest : RequestBase<PutBuyAvatarRequest.PutObject, PutBuyAvatarRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// 購入したアバターのID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("avatarId")]
        public int Id;
    }

    /// <summary>
    /// API Response data.
    /// </summary>
    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }

    /// <summary>
    /// This request is authorized, so it cannot be sent before login.
    /// </summary>
    public override bool IsAuthorize => true;
}
