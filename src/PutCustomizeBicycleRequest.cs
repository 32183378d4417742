using Networking;

using Networking.Attributes;

/// <summary>
/// Sets the bicycle, the frame type (0 for MTB, 1 for RB) and the frame color. The color is a
/// six-digit hex string without a hash.
/// </summary>
[Path("api/players/customize-bicycle")]
public class PutCustomizeBicycleRequest : RequestBase<PutCustomizeBicycleRequest.PutObject, PutCustomizeBicycleRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// バイクのID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("bicycleId")]
        public int Id;

        /// <summary>
        /// 0:MTB, 1:RB
        /// </summary>
        [Newtonsoft.Json.JsonProperty("bicycleFrameChangeState")]
        public int FrameChangeState;

        /// <summary>
        /// 4E8BB8
        /// </summary>
        [Newtonsoft.Json.JsonProperty("bicycleFrameColor")]
        public string FrameColor;
    }

    /// <summary>
    /// API Response data.
    /// </summary>
    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }

    /// <summary>
    /// This request is authorized, so it cannot be sent before login.
    /// </summary>
    public override bool IsAuthorize => true;
}
