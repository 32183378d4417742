/*
 * Redeems a subscription gift code: the code string goes out and only a success flag is read back
 * from the parsed reply.
 */
using Networking.Attributes;

[Path("api/subscription/giftcode")]
public class PostSubscriptionGiftCode : Networking.RequestBase<PostSubscriptionGiftCode.PostObject, PostSubscriptionGiftCode.ResponseObject>
{
    [System.Serializable]
    public class PostObject
    {
        [Newtonsoft.Json.JsonProperty("code")]
        public string Code;
    }

    [System.Serializable]
    public class ResponseObject : Networking.ResponceObjectBase
    {
        [Newtonsoft.Json.JsonProperty("success")]
        public bool Success { get; set; }

    }
    public override bool IsAuthorize => true;

    /// <summary>
    /// Parses Data anew on every read; a reply without a "success" key leaves Success false.
    /// </summary>
    public override ResponseObject DeserializeDataToResponseObject => Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseObject>(Data);
}
