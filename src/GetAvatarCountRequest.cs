/*
 * An authorized avatar-count call. The response text is parsed into an Amount, and only its count
 * field is kept.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/avatar/count")]
public class GetAvatarCountRequest : RequestBase<GetAvatarCountRequest.PostObject, GetAvatarCountRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                count = JsonConvert.DeserializeObject<Amount>(Data).count,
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
        public int count;
    }
}
