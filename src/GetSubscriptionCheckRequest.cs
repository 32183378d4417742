/*
 * Deserializes the whole body straight into ResponceObject, so the body must be an object with an
 * isMember boolean; if the key is missing, the flag stays false.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/subscription/check")]
public class GetSubscriptionCheckRequest : RequestBase<GetSubscriptionCheckRequest.PostObject, GetSubscriptionCheckRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => JsonConvert.DeserializeObject<ResponceObject>(Data);

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public bool isMember;
    }
}
