/*
 * Loads missions from "api/mission-player/self" as a JSON array of MissionPlayer.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

/// <summary>
/// ユーザのミッション
/// </summary>
[Path("api/mission-player/self")]
public class GetUserMissions : RequestBase<GetUserMissions.PostObject, GetUserMissions.ResponceObject>
{
    public override bool IsAuthorize => true;
    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        playerMissions = JsonConvert.DeserializeObject<MissionPlayer[]>(Data),
    };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
       public MissionPlayer[] playerMissions;
    }
}

/// <summary>
/// progress and completeCondition are floats, so fractional values such as 7.5 survive parsing,
/// while type, scope and status arrive as strings. priority ignores a JSON null, so a null leaves
/// it at 0 instead of making the int assignment throw.
/// </summary>
[Serializable]
public class MissionPlayer : ItemDataBase
{
	/// <summary>ミッションID</summary>
	public int missionId;

	/// <summary>ユーザーID</summary>
	public int userId;

	/// <summary>ミッションタイプ</summary>
	public string type;

	/// <summary>ミッションスコープ</summary>
	public string scope;

	/// <summary>ミッション内容</summary>
	public string content;

	/// <summary>完了条件</summary>
	public float completeCondition;

	/// <summary>獲得ポイント数</summary>
	public int reward;

	/// <summary>進捗</summary>
	public float progress;

	/// <summary>進捗状態</summary>
	public string status;

	/// <summary>並び替え基準順位</summary>
	[JsonProperty( NullValueHandling = NullValueHandling.Ignore)]
	public int priority;
}
