/*
 * Sends a friend request to the same path that GetFriendRequest reads. The body carries
 * receivedId, title and content under exactly those keys, and the response type adds nothing to
 * ResponceObjectBase.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/friend/request")]
public class SendFriendRequest : RequestBase<SendFriendRequest.PostObject, SendFriendRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    {
        [JsonProperty("receivedId")]
        public int ReceivedId;

        [JsonProperty("title")]
        public string Title;

        [JsonProperty("content")]
        public string content;

    }

    [Serializable]
    public class ResponceObject : ResponceObjectBase
    {
    }
}
