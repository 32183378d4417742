using Networking;
using Networking.Attributes;
using System;

/// <summary>
/// Reports login mission progress on the login mission path, with login fields instead of a
/// progress value.
/// </summary>
[Path("api/mission-login-player/")]
public class PutUpdateLoginMissionProgessRequest : RequestBase<PutUpdateLoginMissionProgessRequest.PutObject, PutUpdateLoginMissionProgessRequest.ResponseObject>
{
    /// <summary>
    /// LoginDay is a string, so its format is whatever the server expects.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// ログイン日
        /// </summary>
        [Newtonsoft.Json.JsonProperty("loginDay")]
        public string LoginDay;

        /// <summary>
        /// ログイン累計
        /// </summary>
        [Newtonsoft.Json.JsonProperty("loginAccumulated")]
        public int LoginAccumulated;
    }

    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }

    /// <summary>
    /// This request is authorized, so it cannot be sent before login.
    /// </summary>
    public override bool IsAuthorize => true;
}
