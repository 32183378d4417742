/*
 * Fetches the current player's event missions as a bare JSON array of MissionPlayer. It uses the
 * same element type as the login mission request and Course.missions, but reads from
 * api/mission-event-player/self.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/mission-event-player/self")]
public class GetEventMissions : RequestBase<GetEventMissions.PostObject, GetEventMissions.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        public MissionPlayer[] eventMissions;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                eventMissions = Newtonsoft.Json.JsonConvert.DeserializeObject<MissionPlayer[]>(Data)
            };
        }
    }
}
