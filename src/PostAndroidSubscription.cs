/*
 * PostObject sends planId, subscriptionId and token to "api/subscription/android", and the whole
 * reply body is deserialized straight into ResponseObject.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/subscription/android")]
public class PostAndroidSubscription : RequestBase<PostAndroidSubscription.PostObject, PostAndroidSubscription.ResponseObject>
{
	public override bool IsAuthorize => true;

	public override ResponseObject DeserializeDataToResponseObject => JsonConvert.DeserializeObject<ResponseObject>(Data);

	[Serializable]
	public class PostObject
	{
		/// <summary>
		/// The field is named Id but is serialized under the key "planId".
		/// </summary>
		[JsonProperty("planId")]
		public int Id;
		[JsonProperty("subscriptionId")]
		public string subscriptionId;
		[JsonProperty("token")]
		public string token;
	}

	[Serializable]
	public class ResponseObject : ResponceObjectBase
	{
		[JsonProperty("success")]
		public bool Success { get; set; }
		[JsonProperty("message")]
		public string Message { get; set; }
	}
}
