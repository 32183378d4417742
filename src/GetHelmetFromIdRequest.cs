/*
 * Fetches one helmet and deserializes the body directly into Helmet, a StoreBase with no fields of
 * its own. The result is stored in the avatar field, and IsExpired works the same as for Bicycle.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/helmet/")]
public class GetHelmetFromIdRequest : RequestBase<GetHelmetFromIdRequest.PostObject, GetHelmetFromIdRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public Helmet avatar;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                avatar = Newtonsoft.Json.JsonConvert.DeserializeObject<Helmet>(Data)
            };
        }
    }
}

[Serializable]
public class Helmet : StoreBase
{
}
