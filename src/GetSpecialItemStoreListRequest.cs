/*
 * Loads the item list from "api/item", which has no trailing slash unlike
 * GetSpecialItemFromIdRequest. The body is parsed as a JSON array of SpecialItem into
 * specialItems.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/item")]
public class GetSpecialItemStoreListRequest : RequestBase<GetSpecialItemStoreListRequest.PostObject, GetSpecialItemStoreListRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    { specialItems = JsonConvert.DeserializeObject<SpecialItem[]>(Data) };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public SpecialItem[] specialItems;
    }
}
