/*
 * Fetches the helmet store list as a bare JSON array of Helmet, stored as helmets. It mirrors the
 * bicycle store list request, including the path without a trailing slash.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/helmet")]
public class GetHelmetStoreListRequest : RequestBase<GetHelmetStoreListRequest.PostObject, GetHelmetStoreListRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public Helmet[] helmets;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                helmets = Newtonsoft.Json.JsonConvert.DeserializeObject<Helmet[]>(Data)
            };
        }
    }
}
