using Networking;

using Networking.Attributes;

/// <summary>
/// Buys a given quantity of one item. With a quantity of zero the body still goes out and any
/// checking is left to the server.
/// </summary>
[Path("api/players/buy-item")]
public class PutBuySpecialItemRequest : RequestBase<PutBuySpecialItemRequest.PutObject, PutBuySpecialItemRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// 購入したアイテムのID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("itemId")]
        public int Id;
        /// <summary>
        /// 購入したアイテムの個数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("quantity")]
        public int quantity;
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
