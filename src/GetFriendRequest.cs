/*
 * Fetches pending friend requests and friend invites. GetFriendRequest and GetFriendInvite each
 * read a bare JSON array into their own element type. friendRequestInfo and friendInviteInfo have
 * identical fields, and both embed the other user's profile as a userInfo.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

/// <summary>
/// SendFriendRequest uses this same path. This class sends an empty body and reads a list back.
/// </summary>
[Path("api/friend/request")]
public class GetFriendRequest : RequestBase<GetFriendRequest.PostObject, GetFriendRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    
    [Serializable]
    public class PostObject
    {}

    [Serializable]
    public class ResponceObject
    {
      public friendRequestInfo[] friendRequestInfos;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                friendRequestInfos = Newtonsoft.Json.JsonConvert.DeserializeObject<friendRequestInfo[]>(Data)
            };
        }
    }
}

[Path("api/friend/invite")]
public class GetFriendInvite : RequestBase<GetFriendInvite.PostObject, GetFriendInvite.ResponceObject>
{
    public override bool IsAuthorize => true;
    
    [Serializable]
    public class PostObject
    {}

    [Serializable]
    public class ResponceObject
    {
      public friendInviteInfo[] friendInviteInfos;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                friendInviteInfos = Newtonsoft.Json.JsonConvert.DeserializeObject<friendInviteInfo[]>(Data)
            };
        }
    }
}

/// <summary>
/// Same fields as friendRequestInfo. createdDate stays an unparsed string.
/// </summary>
[Serializable]
public class friendInviteInfo
{
    public int id;
    public int userId;
    public int receivedId;
    public int status;
    public int mailId;
    public string createdDate;
    public userInfo user;
}

[Serializable]
public class friendRequestInfo {
    public int id;
    public int userId;
    public int receivedId;
    public int status;
    public int mailId;
    public string createdDate;
    public userInfo user;
}

/// <summary>
/// A lighter profile than friend, with no introduction or garage.
/// </summary>
[Serializable]
public class userInfo {
    public int userId;
    public string nickname;
    public int iconId;
    public int gender;
    public string birthday;
    public int nationalityId;
    public int height;
    public int weight;
    public int rankId;
    public int teamId;
}
