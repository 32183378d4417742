/*
 * An authorized call to the avatar path that parses the response text as a bare JSON array of
 * Avatar entries.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/avatar")]
public class GetAvatarStoreListRequest : RequestBase<GetAvatarStoreListRequest.PostObject, GetAvatarStoreListRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                avatars = JsonConvert.DeserializeObject<Avatar[]>(Data),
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
        public Avatar[] avatars;
    }
}
