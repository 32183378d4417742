using Networking;

using Networking.Attributes;

/// <summary>
/// Buys a helmet by id for the player identified by the token.
/// </summary>
[Path("api/players/buy-helmet")]
public class PutBuyHelmetRequest : RequestBase<PutBuyHelmetRequest.PutObject, PutBuyHelmetRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// 購入したヘルメットのID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("helmetId")]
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
