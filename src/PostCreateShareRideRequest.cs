/*
 * Creates a share ride at "api/share-rides", the same path GetShareRideRequest reads from. The
 * reply body is parsed directly into ResponseObject, which keeps only the new id.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/share-rides")]
public class PostCreateShareRideRequest : RequestBase<PostCreateShareRideRequest.PostObject, PostCreateShareRideRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    public override ResponseObject DeserializeDataToResponseObject => JsonConvert.DeserializeObject<ResponseObject>(Data);

    [Serializable]
    public class PostObject
    {
        [JsonProperty("title")]
		public string Title;
		[JsonProperty("description")]
		public string Description;
		/// <summary>
		/// StartAt is sent as a string, so its date format is whatever the caller builds; nothing
		/// here validates it.
		/// </summary>
		[JsonProperty("startAt")]
		public string StartAt;
		[JsonProperty("maxPlayer")]
		public int MaxPlayer;
		[JsonProperty("minPlayer")]
		public int MinPlayer;
		[JsonProperty("isActiveVoiceChat")]
		public bool IsActiveVoiceChat;
		[JsonProperty("thumbnailUrl")]
		public string ThumbnailURL;
		[JsonProperty("courseId")]
		public int CourseId;
		[JsonProperty("points")]
		public int[] Points;
    }

    [Serializable]
    public class ResponseObject
    {
        [JsonProperty("id")]
        public int Id;
    }
}
