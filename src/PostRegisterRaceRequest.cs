using Networking;

using Networking.Attributes;

/// <summary>
/// Reserves a race for the signed-in player, who is identified by the token rather than the body.
/// </summary>
[Path("api/players/race-reserved")]
public class PostRegisterRaceRequest : RequestBase<PostRegisterRaceRequest.PostObject, PostRegisterRaceRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PostObject
    {
        /// <summary>
        /// 予約するレースのID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("raceId")]
        public int RaceId;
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
