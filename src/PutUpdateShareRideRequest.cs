/*
 * Updates a share ride's settings: title, description, start time as a string, player limits,
 * voice chat switch and thumbnail URL, sent as one authorized body.
 */
using Networking;

using Networking.Attributes;

using System;

/// <summary>
/// Uses the plural share-rides prefix, unlike the share-ride join and leave requests.
/// </summary>
[Path("api/share-rides/")]
public class PutUpdateShareRideRequest : RequestBase<PutUpdateShareRideRequest.PutObject, PutUpdateShareRideRequest.ResponseObject>
{
	/// <summary>
	/// Each field maps to a camelCase JSON key, so MaxPlayer is sent as "maxPlayer".
	/// </summary>
	public class PutObject
	{
        [Newtonsoft.Json.JsonProperty("title")]
		public string Title;
        /// <summary>
        /// 説明の入力
        /// </summary>
		[Newtonsoft.Json.JsonProperty("description")]
		public string Description;
        /// <summary>
        /// 開始時刻
        /// </summary>
		[Newtonsoft.Json.JsonProperty("startAt")]
		public string StartAt;
        /// <summary>
        /// 最大参加者
        /// </summary>
		[Newtonsoft.Json.JsonProperty("maxPlayer")]
		public int MaxPlayer;
        /// <summary>
        /// 最小参加者
        /// </summary>
		[Newtonsoft.Json.JsonProperty("minPlayer")]
		public int MinPlayer;
        /// <summary>
        /// ボイスチャットを有効にしますか？
        /// </summary>
		[Newtonsoft.Json.JsonProperty("isActiveVoiceChat")]
		public bool IsActiveVoiceChat;
        /// <summary>
        /// サムネイル
        /// </summary>
		[Newtonsoft.Json.JsonProperty("thumbnailUrl")]
		public string ThumbnailUrl;
	}

	/// <summary>
	/// Empty; the reply carries only what ResponceObjectBase defines.
	/// </summary>
	[Serializable]
	public class ResponseObject : ResponceObjectBase
	{
	}

	public override bool IsAuthorize => true;
}
