using Networking;

using Networking.Attributes;

/// <summary>
/// Claims the reward for one mission, chosen by its player mission id.
/// </summary>
[Path("api/mission-player/get-reward")]
public class PutEarnMissionRewardRequest : RequestBase<PutEarnMissionRewardRequest.PutObject, PutEarnMissionRewardRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// デイリーミッション（プレイヤー）ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("missionId")]
        public int Id;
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
