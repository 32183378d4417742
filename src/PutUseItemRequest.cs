using Networking;

using Networking.Attributes;

/// <summary>
/// Consumes one item by id. No quantity is sent.
/// </summary>
[Path("api/players/use-item")]
public class PutUseItemRequest : RequestBase<PutUseItemRequest.PutObject, PutUseItemRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// 使用したアイテムのID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("itemId")]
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
