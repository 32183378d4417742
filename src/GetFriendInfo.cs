/*
 * Fetches the friend list as a bare JSON array of friend entries, stored as friends.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/friend")]
public class GetFriendInfo : RequestBase<GetFriendInfo.postObject , GetFriendInfo.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class postObject{ }

    [Serializable]
    public class ResponceObject
    {
        public friend[] friends;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                friends = Newtonsoft.Json.JsonConvert.DeserializeObject<friend[]>(Data)
            };
        }
    }
}


/// <summary>
/// One friend's profile. Compared with userInfo it adds an introduction and the friend's Garage.
/// </summary>
[Serializable]
public class friend
{
    public int userId;
    public string nickname;
    public int iconId;
    public int gender;
    public string birthdday;
    public int nationalityId;
    public int height;
    public int weight;
    public int rankId;
    public int teamId;
    public string introduction;
    public Garage garage;
}
