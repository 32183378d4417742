using Networking;

using Networking.Attributes;

/// <summary>
/// Buys a bicycle by id for the player identified by the token.
/// </summary>
[Path("api/players/buy-bicycle")]
public class PutBuyBicycleRequest : RequestBase<PutBuyBicycleRequest.PutObject, PutBuyBicycleRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// 購入したバイクのID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("bicycleId")]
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
