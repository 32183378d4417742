/*
 * Fetches the bicycle store list. The body is a bare JSON array deserialized directly into
 * Bicycle[]. Its path has no trailing slash, unlike the api/bicycle/ path of the single-bicycle
 * request.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/bicycle")]
public class GetBicycleStoreListRequest : RequestBase<GetBicycleStoreListRequest.PostObject, GetBicycleStoreListRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public Bicycle[] bicycles;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                bicycles = Newtonsoft.Json.JsonConvert.DeserializeObject<Bicycle[]>(Data)
            };
        }
    }
}
