using Networking;

using Networking.Attributes;

/// <summary>
/// Sets a new password. The response reports success as a bool.
/// </summary>
[Path("api/reset-password")]
public class PutResetPassword : RequestBase<PutResetPassword.PostObject, PutResetPassword.ResponceObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PostObject
    {
        /// <summary>
        ///　新しいパスワード
        /// </summary>
        [Newtonsoft.Json.JsonProperty("newPassword")]
        public string NewPassword;
    }

    /// <summary>
    /// API Response data.
    /// </summary>
    public class ResponceObject : ResponceObjectBase
    {
        /// <summary>
        /// This is a field rather than a property, but it is mapped by the same JSON name.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("success")]
        public bool Success;
    }

}
