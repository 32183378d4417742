/*
 * An authorized call under the avatar path that parses the response text as a single Avatar
 * object.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/avatar/")]
public class GetAvatarFromIdRequest : RequestBase<GetAvatarFromIdRequest.PostObject, GetAvatarFromIdRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                avatar = JsonConvert.DeserializeObject<Avatar>(Data),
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
        public Avatar avatar;
    }

}
