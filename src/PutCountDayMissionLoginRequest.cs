/*
 * Reports a login day count and gets back the player's login missions.
 */
using Networking;

using Networking.Attributes;

[Path("api/mission-login-player/count-day")]
public class PutCountDayMissionLoginRequest : RequestBase<PutCountDayMissionLoginRequest.PutObject, PutCountDayMissionLoginRequest.ResponseObject>
{
    [System.Serializable]
    public class PutObject
    {
        [Newtonsoft.Json.JsonProperty("day")]
        public int Day;
    }

    [System.Serializable]
    public class ResponseObject
    {
        public MissionPlayer[] loginMissions;
    }

    public override bool IsAuthorize => true;

    /// <summary>
    /// The reply body is a bare JSON array of MissionPlayer, so it is parsed as an array and
    /// wrapped; each read parses Data again.
    /// </summary>
    public override ResponseObject DeserializeDataToResponseObject => new ()
    {
        loginMissions = Newtonsoft.Json.JsonConvert.DeserializeObject<MissionPlayer[]>(Data)
    };
}
