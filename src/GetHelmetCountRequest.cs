/*
 * Fetches the helmet count through the same Amount wrapper as the bicycle count. The body must
 * therefore be an object with a count field, and the value ends up in count.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/helmet/count")]
public class GetHelmetCountRequest : RequestBase<GetHelmetCountRequest.PostObject, GetHelmetCountRequest.ResponceObject>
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
