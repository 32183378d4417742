/*
 * Fetches calendar events from api/event as a bare JSON array of EventInfo, stored as eventInfos.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/event")]
public class GetCalendarInfoRequest : RequestBase<GetCalendarInfoRequest.PostObject, GetCalendarInfoRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject{ }

    [Serializable]
    public class ResponceObject
    {
        public EventInfo[] eventInfos;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                eventInfos = Newtonsoft.Json.JsonConvert.DeserializeObject<EventInfo[]>(Data)
            };
        }
    }
}

/// <summary>
/// One event as the server sends it. startDate stays an unparsed string while year, month and day
/// arrive as separate integers, and the four video URLs are separate fields rather than an array.
/// </summary>
[Serializable]
public class EventInfo
{
    public int id;
    public string name;
    public string overview;
    public int playerNumber;
    public int reservedPlayerNumber;
    public int spectatorNumber;
    public string startDate;
    public int ratingStar;
    public int laps;
    public float lapDistance;
    public float totalDistance;
    public string venue;
    public string mapUrl;
    public string videoUrlOne;
    public string videoUrlTwo;
    public string videoUrlThree;
    public string videoUrlFour;
    public int year;
    public int month;
    public int day;
}
