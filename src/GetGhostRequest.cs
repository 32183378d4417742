/*
 * Fetches ghost data. The body is an object with total and data, read through GhostResponeData.
 * Only the data array of GhostInfo is kept, so the total is dropped.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/ghost")]
public class GetGhostRequest : RequestBase<GetGhostRequest.PostObject, GetGhostRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public GhostInfo[] result;
    }

    [Serializable]
    public class BestResult
    {
        public ResultGame data;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            // A body of JSON null gives a null wrapper, so reading .data throws.
            return new ResponceObject()
            {
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<GhostResponeData>(Data).data
            };
        }
    }
}

[Serializable]
public class GhostResponeData
{
    public int total;
    public GhostInfo[] data;
}
