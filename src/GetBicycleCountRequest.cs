/*
 * Fetches the player's bicycle count and exposes it as ResponceObject.count. The body must be an
 * object with a count field, read through the Amount class that the helmet count request also
 * uses.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/bicycle/count")]
public class GetBicycleCountRequest : RequestBase<GetBicycleCountRequest.PostObject, GetBicycleCountRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public int count;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                count = Newtonsoft.Json.JsonConvert.DeserializeObject<Amount>(Data).count
            };
        }
    }
}

[Serializable]
public class Amount
{
    public int count;
}
