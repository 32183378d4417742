/*
 * Declares the "api/reset-password-verify-game" call with an empty body. Nothing is overridden
 * here, so authorization and response parsing follow RequestBase defaults, and ResponceObject adds
 * only the "success" flag.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/reset-password-verify-game")]
public class GetResetPassword : RequestBase<GetResetPassword.PostObject, GetResetPassword.ResponceObject>
{
    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject : ResponceObjectBase
    {
        /// <summary>メール送信結果</summary>
        [JsonProperty("success")]
        public bool Success;
    }
}
