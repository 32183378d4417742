/*
 * Asks the server for the player's best course-player results as an array of ResultGame. The body
 * is an object holding a data array, so it is read through BestResultData and only that array is
 * kept.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/course-player/best-results")]
public class GetBestResultsRequest : RequestBase<GetBestResultsRequest.PostObject, GetBestResultsRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        public ResultGame[] result;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            // A body of JSON null gives a null wrapper, so reading .data throws.
            return new ResponceObject()
            {
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<BestResultData>(Data).data
            };
        }
    }
}

[Serializable]
public class BestResultData
{
    public ResultGame[] data;
}
