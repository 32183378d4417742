/*
 * An authorized best-result call whose JSON body wraps the result in a data field. The nested
 * BestResult type is used to unwrap it.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/course-player/best-result")]
public class GetBestResultRequest : RequestBase<GetBestResultRequest.PostObject, GetBestResultRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                result = JsonConvert.DeserializeObject<BestResult>(Data).data
            };
        }
    }

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public ResultGame result;
    }
    /// <summary>
    /// Shape of the outer JSON object, used only for parsing.
    /// </summary>
    [Serializable]
    public class BestResult
    {
        public ResultGame data;
    }
}
