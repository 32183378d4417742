/*
 * Posts an email to "api/email_check" without overriding IsAuthorize, and reads an id back as a
 * string, not an int.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/email_check")]
public class PostEmailVerifyRequest : RequestBase<PostEmailVerifyRequest.PostObject, PostEmailVerifyRequest.ResponceObject>
{
    [Serializable]
    public class PostObject
    {
        /// <summary>Eメール</summary>
        [JsonProperty("email")]
        public string Email;
    }

    [Serializable]
    public class ResponceObject : ResponceObjectBase
    {
        [JsonProperty("id")]
        public string Id;
    }
}
