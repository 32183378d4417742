/*
 * Sends a cancel to "api/subscription/cancel" with a body that names the platform under the key
 * "type". The reply uses ResponceObjectBase with nothing added.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/subscription/cancel")]
public class PatchSubscriptionCancelRequest : RequestBase<PatchSubscriptionCancelRequest.PatchObject, PatchSubscriptionCancelRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    /// <summary>
    /// キャンセルするプラットフォーム
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// JsonConvert writes enums as their numbers unless told otherwise, so IOS goes out as
        /// "type": 3.
        /// </summary>
        PC = 1,
        Android = 2,
        IOS = 3,
    }

    [Serializable]
    public class PatchObject
    {
        /// <summary>プラットフォームタイプ</summary>
        [JsonProperty("type")]
        public PlatformType platformType;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase { }
}
