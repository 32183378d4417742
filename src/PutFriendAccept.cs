/*
 * Answers a friend request. PutFriendAccept and PutFriendDeny send the same body, a single
 * receivedId written under that camel-case key, to the agree and disagree paths. Both declare an
 * empty response object.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;


[Path("api/friend/agree")]
public class PutFriendAccept : RequestBase<PutFriendAccept.PutObject, PutFriendAccept.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        [JsonProperty("receivedId")]
        public int ReceivedId;
    }

    [Serializable]
    public class ResponceObject
    {
    }
}


[Path("api/friend/disagree")]
public class PutFriendDeny : RequestBase<PutFriendDeny.PutObject, PutFriendDeny.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        [JsonProperty("receivedId")]
        public int ReceivedId;
    }

    [Serializable]
    public class ResponceObject
    {
    }
}
