/*
 * A request for the free avatars that parses the response as an AvatarRegisterInfo, whose items
 * array holds the Avatar entries.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/avatar/free")]
public class GetAvatarStoreFreeListRequest : RequestBase<GetAvatarStoreFreeListRequest.PostObject, GetAvatarStoreFreeListRequest.ResponceObject>
{
    /// <summary>
    /// Returns false, where the other avatar requests in this code return true.
    /// </summary>
    public override bool IsAuthorize => false;

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                result = JsonConvert.DeserializeObject<AvatarRegisterInfo>(Data),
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
        public AvatarRegisterInfo result;
    }
}

/// <summary>
/// Matches a response object whose items field is the list of avatars.
/// </summary>
[Serializable]
public class AvatarRegisterInfo
{
    public Avatar[] items;
}
