/*
 * Looks up a mailbox invite and searches for players. GetInviteMail reads one JSON object into
 * inviteInfo, SearchPlayer reads a bare array of UserInfo, and SearchPlayerID reads a single
 * UserInfo. The player paths differ only by a trailing slash, and api/mailbox/ is also the path of
 * PutMailRequest.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/mailbox/")]
public class GetInviteMail : RequestBase<GetInviteMail.PostObject, GetInviteMail.ResponceObject>
{
    public override bool IsAuthorize => true;
    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public inviteInfo InviteInfo;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                InviteInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<inviteInfo>(Data)
            };
        }
    }
}

[Path("api/players")]
public class SearchPlayer : RequestBase<SearchPlayer.PostObject, SearchPlayer.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    {
     
    }

    [Serializable]
    public class ResponceObject
    {
        public UserInfo[] friendsInfo;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                friendsInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfo[]>(Data)
            };
        }
    }
}

[Path("api/players/")]
public class SearchPlayerID : RequestBase<SearchPlayerID.PostObject, SearchPlayerID.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    { 
    }

    [Serializable]
    public class ResponceObject
    {
        /// <summary>
        /// Single-object counterpart of SearchPlayer. A body of JSON null leaves friendInfo null.
        /// </summary>
        public UserInfo friendInfo;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                friendInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfo>(Data)
            };
        }
    }
}

/// <summary>
/// Invite mail details: the sender's name and icon, the title and content, and the point,
/// pointNumber and pointReceipStatus integers. emailDate stays an unparsed string.
/// </summary>
[Serializable]
public class inviteInfo
{
    public int id;
    public int userId;
    public int mailId;
    public string senderName;
    public int senderIconId;
    public string title;
    public string content;
    public int status;
    public string emailDate;
    public int point;
    public int pointNumber;
    public int pointReceipStatus;
}
