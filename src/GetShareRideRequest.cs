/*
 * Three share-ride reads follow one pattern: an empty PostObject, IsAuthorize set to true, and
 * JsonConvert parsing of the body. GetShareRideRequest expects a JSON array of ShareRideCourse,
 * GetShareRideFromIdRequest a single ShareRideCourse object, and GetShareRidePlayersRequest an
 * array of PlayerInfo. The latter two have paths ending in a slash, and the players path uses
 * "share-ride" in the singular rather than "share-rides".
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

/// <summary>
/// シェアライド一覧を取得します
/// </summary>
[Path("api/share-rides")]
public class GetShareRideRequest : RequestBase<GetShareRideRequest.PostObject, GetShareRideRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        shareRideInfos = JsonConvert.DeserializeObject<ShareRideCourse[]>(Data)
    };

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        /// <summary>シェアライド情報リスト</summary>
        public ShareRideCourse[] shareRideInfos;
    }
}

/// <summary>
/// シェアライドIDを指定して、情報を取得する
/// </summary>
[Path("api/share-rides/")]
public class GetShareRideFromIdRequest : RequestBase<GetShareRideFromIdRequest.PostObject, GetShareRideFromIdRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    /// <summary>
    /// Unlike the list request, the body here must be one JSON object; an array would make this
    /// deserialization throw.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        shareRideCourse = JsonConvert.DeserializeObject<ShareRideCourse>(Data)
    };

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        /// <summary>シェアライド情報</summary>
        public ShareRideCourse shareRideCourse;
    }
}

/// <summary>
/// シェアライドの参加者情報を取得する
/// </summary>
[Path("api/share-ride/")]
public class GetShareRidePlayersRequest : RequestBase<GetShareRidePlayersRequest.PostObject, GetShareRidePlayersRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        sharePlayerInfos = JsonConvert.DeserializeObject<PlayerInfo[]>(Data)
    };

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        /// <summary>シェアライド参加者情報リスト</summary>
        public PlayerInfo[] sharePlayerInfos;
    }
}

/// <summary>
/// One participant row. id, shareRideId and playerId are separate integers, and registerAt is
/// parsed by JsonConvert into a DateTime. isCanceled is read as given, and no entries are filtered
/// on it here.
/// </summary>
[Serializable]
public class PlayerInfo
{
	public string email;
	public string nickname;
	public int gender;
	public string title;
	public int iconId;
	public string iconUrl;
	public int nationalityId;
	public int rankId;
	public int id;
	public int shareRideId;
	public int playerId;
	public DateTime registerAt;
	public bool isCanceled;
}
