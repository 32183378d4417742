/*
 * Reads a count from "api/item/count". The body is a JSON object rather than a bare number, so it
 * is parsed through the intermediate Amount type and its count field is copied into
 * ResponceObject.count.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/item/count")]
public class GetSpecialItemCountRequest : RequestBase<GetSpecialItemCountRequest.PostObject, GetSpecialItemCountRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    { count = JsonConvert.DeserializeObject<Amount>(Data).count };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public int count;
    }
}
