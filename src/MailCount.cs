/*
 * Fetches the mailbox message count. As with the course count, the body is a bare JSON integer
 * deserialized straight to int, and a non-numeric body makes JsonConvert throw.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/mailbox/count")]
public class MailCount : RequestBase<MailCount.PostObject, MailCount.ResponceObject>
{
    public override bool IsAuthorize => true;
    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public int mailCount;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                mailCount = Newtonsoft.Json.JsonConvert.DeserializeObject<int>(Data)
            };
        }
    }
}
