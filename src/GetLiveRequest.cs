/*
 * Fetches live videos. The body is an object with a data array and a total, deserialized whole
 * into liveData and exposed as Videos.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/live")]
public class GetLiveRequest : RequestBase<GetLiveRequest.PostObject, GetLiveRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public liveData Videos;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                Videos = Newtonsoft.Json.JsonConvert.DeserializeObject<liveData>(Data)
            };
        }
    }
}

public class liveData
{
    public videoLive[] data;
    public int total;
}

/// <summary>
/// One live video entry. Every time field, including notifyTime, is kept as a string, and so is
/// status, so callers must parse them.
/// </summary>
public class videoLive
{
    public int id;
    public string title;
    public string overview;
    public string url;
    public string thumbnail; 
    public string startTime;
    public string endTime;
    public string notifyTime;
    public string notifyImageUrl;
    public string notifyImageName;
    public string status;
}
