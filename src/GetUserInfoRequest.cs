/*
 * Reads and updates the profile at "api/profile". GetUserInfoRequest sends an empty body and
 * PutUserInfoRequest sends PutObject; both parse the response body into one UserInfo. UserInfo
 * nests Garage, BestRecord, ComboInforRace, SubscriptionInfo and Plan, so one response fills the
 * whole profile tree, and any nested object absent from the body is left null.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Path("api/profile")]
public class GetUserInfoRequest : RequestBase<GetUserInfoRequest.PostObject, GetUserInfoRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        userInfo = JsonConvert.DeserializeObject<UserInfo>(Data)
    };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public UserInfo userInfo;
    }
}

/// <summary>
/// Uses the same path as GetUserInfoRequest; within this class, only the body type differs
/// (PutObject instead of an empty object), and the response is parsed the same way into UserInfo.
/// </summary>
[Path("api/profile")]
public class PutUserInfoRequest : RequestBase<PutUserInfoRequest.PutObject, PutUserInfoRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        userInfo = JsonConvert.DeserializeObject<UserInfo>(Data)
    };

    /// <summary>
    /// Each PascalCase field is sent under the camelCase key given in its JsonProperty. For
    /// example, Birthday goes out as "birthday", and because JsonConvert matches keys
    /// case-insensitively, that key fills UserInfo.birthDay when read back. Weight is a float here
    /// as in UserInfo, and Height is an int.
    /// </summary>
    [Serializable]
    public class PutObject
    {
        /// <summary>サムネイル番号</summary>
		[JsonProperty("iconId")]
        public int IconId;
        /// <summary>サムネイルURL</summary>
		[JsonProperty("iconUrl")]
        public string IconURL;
        /// <summary>ニックネーム</summary>
		[JsonProperty("nickname")]
        public string Nickname;
        /// <summary>号</summary>
		[JsonProperty("title")]
        public string Title;
        /// <summary>性別</summary>
		[JsonProperty("gender")]
        public int Gender;
        /// <summary>誕生日</summary>
		[JsonProperty("birthday")]
        public string Birthday;
        /// <summary>国籍ID</summary>
		[JsonProperty("nationalityId")]
        public int NationalityId;
        /// <summary>身長</summary>
		[JsonProperty("height")]
        public int Height;
        /// <summary>体重</summary>
		[JsonProperty("weight")]
        public float Weight;
        /// <summary>自己紹介文</summary>
		[JsonProperty("introduction")]
        public string Introduction;
    }

    [Serializable]
    public class ResponceObject
    {
        public UserInfo userInfo;
    }
}

/// <summary>
/// Fields map by name, and id-style values such as iconId, jerseyId and teamId are plain integers
/// with no lookup here. Fields absent from the body keep their defaults: 0 for numbers, false for
/// flags, and null for strings and nested objects.
/// </summary>
[Serializable]
public class UserInfo
{
    #region json
    /// <summary>ユーザー認証トークン</summary>
    public string tid;

    /// <summary>ユーザーID</summary>
    public int userId;

    /// <summary>サムネイルURL</summary>
    public string iconUrl;

    /// <summary>メールアドレス</summary>
    public string username;

    /// <summary>ニックネーム</summary>
    public string nickname;

    /// <summary>号</summary>
    public string title;

    /// <summary>ユーザー状態</summary>
    public int status;

    /// <summary>誕生日</summary>
    public string birthDay;

    /// <summary>性別</summary>
    public int gender;

    /// <summary>身長</summary>
    public int height;

    /// <summary>体重</summary>
    public float weight;

    /// <summary>国籍ID</summary>
    public int nationalityId;

    /// <summary>自己紹介文</summary>
    public string introduction;

    /// <summary>ランクID</summary>
    public int rankId;

    /// <summary>ポイント</summary>
    public int point;

    /// <summary>ランク順位</summary>
    public int pointRank;

    /// <summary>距離合計</summary>
    public float totalDistance;

    /// <summary>消費カロリー合計</summary>
    public float totalCalories;

    /// <summary>時間合計</summary>
    public float totalTime;

    /// <summary>設定カメラID</summary>
    public int cameraId;

    /// <summary>アプリバージョン</summary>
    public string appVersion;

    /// <summary>使用中サムネイルID</summary>
    public int iconId;

    /// <summary>設定ジャージID</summary>
    public int jerseyId;

    /// <summary>設定背景ID</summary>
    public int teamId;

    /// <summary>バイクタイプ</summary>
    public int bicycle;

    /// <summary>作成日時</summary>
    public string createdAt;

    /// <summary>更新日時</summary>
    public string updatedAt;

    /// <summary>設定ガレージ情報</summary>
    public Garage garage;

    /// <summary>ベスト記録情報</summary>
    public BestRecord best;

    /// <summary>レースの総合記録情報</summary>
    public ComboInforRace total;

    /// <summary>サブスクリプション情報</summary>
    public SubscriptionInfo subscription;

    /// <summary>試遊版情報</summary>
    public int isTest;

    /// <summary>直近のレース時間</summary>
    public DateTime nearestTime;

    /// <summary>
    /// DateTime is a value type, so if the body lacks this key it stays DateTime.MinValue rather
    /// than null; the same holds for nearestTime.
    /// </summary>
    public DateTime registerAt;
    /// <summary>プレイヤーID</summary>
    public int playerId;

    /// <summary>登録しています</summary>
    public bool isRegisted;

    /// <summary>ホストです</summary>
    public bool isHost;

    /// <summary>
    /// registedCount and hostCount are read as sent and are not derived from hostCoursesId.
    /// </summary>
    public int registedCount;
    public int hostCount;

    /// <summary>
    /// Starts as an empty list, so a body without this key leaves an empty list instead of null.
    /// When the key is present, JsonConvert by default adds the items to this existing list.
    /// </summary>
    public List<int> hostCoursesId = new List<int>();
    #endregion
}

/// <summary>
/// time is a long here but a float in InforRace, so copying InforRace.time into it needs an
/// explicit cast.
/// </summary>
[Serializable]
public class BestRecord
{
	/// <summary>距離</summary>
	public float mileages;

	/// <summary>消費カロリー</summary>
	public float calories;

	/// <summary>時間</summary>
	public long time;

	/// <summary>パワー</summary>
	public int powerMax;

	/// <summary>スピード</summary>
	public int speedMax;

	/// <summary>心拍数</summary>
	public int pwr;
}

public class InforRace
{
	/// <summary>距離</summary>
	public float mileages;

	/// <summary>消費カロリー</summary>
	public float calories;

	/// <summary>時間</summary>
	public float time;
}

/// <summary>
/// Holds four periods, each as an InforRace. A period missing from the body is null, so it must be
/// checked before its fields are read.
/// </summary>
public class ComboInforRace
{
	/// <summary>合計記録</summary>
	public InforRace total;

	/// <summary>月間記録</summary>
	public InforRace monthly;

	/// <summary>週間記録</summary>
	public InforRace weekly;

	/// <summary>日間記録</summary>
	public InforRace today;
}

/// <summary>
/// expiredTime and updatedTime are raw strings, not DateTime, and plan reuses the Plan type from
/// GetSubscriptionPlanRequest.
/// </summary>
[Serializable]
public class SubscriptionInfo
{
    /// <summary>サブスクリプション情報ID</summary>
    public int id;

    /// <summary>サブスクリプション状態</summary>
    public SubscriptionStatus status;

    /// <summary>有効期限</summary>
    public string expiredTime;

    /// <summary>ステータス更新日時</summary>
    public string updatedTime;

    /// <summary>タイプ</summary>
    public int type;

    /// <summary>プラン</summary>
    public Plan plan;

}
