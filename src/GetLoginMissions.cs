/*
 * Fetches the current player's login missions as a bare JSON array of MissionPlayer. It uses the
 * same element type as the event mission request but reads from api/mission-login-player/self.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/mission-login-player/self")]
public class GetLoginMissions : RequestBase<GetLoginMissions.PostObject, GetLoginMissions.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject{ }

    [Serializable]
    public class ResponceObject
    {
        public MissionPlayer[] playerMissions;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                playerMissions = Newtonsoft.Json.JsonConvert.DeserializeObject<MissionPlayer[]>(Data)
            };
        }
    }
}
