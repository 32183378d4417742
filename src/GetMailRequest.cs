/*
 * Reads the mailbox and sends mailbox updates. GetMailRequest deserializes a bare JSON array into
 * Mail[]. PutMailRequest carries a body with a single flag and declares an empty response.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/mailbox")]
public class GetMailRequest : RequestBase<GetMailRequest.PostObject, GetMailRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public Mail[] mails;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                mails = Newtonsoft.Json.JsonConvert.DeserializeObject<Mail[]>(Data)
            };
        }
    }
}

[Path("api/mailbox/")]
public class PutMailRequest : RequestBase<PutMailRequest.PutObject, PutMailRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    
    [Serializable]
    public class PutObject
    {
        /// <summary>
        /// Json.NET writes this flag under the camel-case key readOnly rather than the field name
        /// ReadOnly.
        /// </summary>
        [JsonProperty("readOnly")]
        public bool ReadOnly;
    }

    [Serializable]
    public class ResponceObject
    {
    }
}
