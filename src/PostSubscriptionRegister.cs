/*
 * Registers a subscription plan and gets back payment details, a success flag and a payment URL.
 */
using Networking.Attributes;

[Path("api/subscription/register")]
public class PostSubscriptionRegisterRequest : Networking.RequestBase<PostSubscriptionRegisterRequest.PostObject, PostSubscriptionRegisterRequest.ResponseObject>
{
    [System.Serializable]
    public class PostObject
    {
        [Newtonsoft.Json.JsonProperty("planId")]
        public int Id;
    }

    [System.Serializable]
    public class ResponseObject : Networking.ResponceObjectBase
    {
        public PaymentInfo paymentInfo;
    }
    public override bool IsAuthorize => true;

    /// <summary>
    /// The reply is parsed as a flat PaymentInfo and wrapped, so success and paymentUrl sit at the
    /// JSON top level, not under a paymentInfo key.
    /// </summary>
    public override ResponseObject DeserializeDataToResponseObject => new ()
    {
        paymentInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<PaymentInfo>(Data)
    };
}

[System.Serializable]
public class PaymentInfo
{
    public bool success;
    public string paymentUrl;
}
