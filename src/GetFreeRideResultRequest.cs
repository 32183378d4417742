/*
 * Fetches a free-ride result. The body is a single JSON object deserialized straight into one
 * ResultGame, unlike the best-results request, which unwraps an array from a data field.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/freeride-player/result")]
public class GetFreeRideResultRequest : RequestBase<GetFreeRideResultRequest.PostObject, GetFreeRideResultRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public ResultGame result;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResultGame>(Data)
            };
        }
    }
}
