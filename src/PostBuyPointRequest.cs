/*
 * Posts a point purchase to "api/transaction/buy-points" and reads the reply body directly into
 * ResponseObject.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/transaction/buy-points")]
public class PostBuyPointRequest : RequestBase<PostBuyPointRequest.PostObject, PostBuyPointRequest.ResponseObject>
{
	public override bool IsAuthorize => true;

	public override ResponseObject DeserializeDataToResponseObject => JsonConvert.DeserializeObject<ResponseObject>(Data);

	[Serializable]
	public class PostObject
	{
		/// <summary>
		/// Id is serialized under the key "option", not "id".
		/// </summary>
		[JsonProperty("option")]
		public int Id;
	}

	[Serializable]
	public class ResponseObject : ResponceObjectBase
	{
		[JsonProperty("code")]
		public string Code { get; set; }
	}
}
