/*
 * Posts the current password and the new one twice to "api/change-password". Nothing here compares
 * NewPassword with ConfirmNewPassword, so both are sent as given. The second generic argument,
 * RequestObject, is the reply type and adds nothing to ResponceObjectBase.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/change-password")]
public class PostChangePasswordRequest : RequestBase<PostChangePasswordRequest.PostObject, PostChangePasswordRequest.RequestObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    {
        /// <summary>現在のパスワード</summary>
        [JsonProperty("password")]
        public string Password;

        /// <summary>新しいパスワード</summary>
        [JsonProperty("newPassword")]
        public string NewPassword;

        /// <summary>新しいパスワード(確認用)</summary>
        [JsonProperty("confirmNewPassword")]
        public string ConfirmNewPassword;
    }

    [Serializable]
    public class RequestObject : ResponceObjectBase { }
}
