/*
 * Sends an iOS subscription purchase: a plan ID and a receipt string go out, and the reply's
 * success flag and message come back.
 */
using Networking.Attributes;

[Path("api/subscription/ios")]
public class PostIosSubscription : Networking.RequestBase<PostIosSubscription.PostObject, PostIosSubscription.ResponseObject>
{
    [System.Serializable]
    public class PostObject
    {
        /// <summary>
        /// Serialized under the JSON key "planId", not "Id".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("planId")]
        public int Id;

        [Newtonsoft.Json.JsonProperty("receiptData")]
        public string receipt;
    }

    [System.Serializable]
    public class ResponseObject : Networking.ResponceObjectBase
    {
        [Newtonsoft.Json.JsonProperty("success")]
        public bool Success { get; set; }

        [Newtonsoft.Json.JsonProperty("message")]
        public string Message { get; set; }

    }
    public override bool IsAuthorize => true;

    /// <summary>
    /// Each read parses the raw Data string again into a new ResponseObject.
    /// </summary>
    public override ResponseObject DeserializeDataToResponseObject => Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseObject>(Data);
}
