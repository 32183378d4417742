/*
 * Posts to "rooms", the only path in these requests without the "api/" prefix, and maps the
 * reply's "data" array onto Rooms.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("rooms")]
public class PostCreateVoiceChatRoomRequest : RequestBase<PostCreateVoiceChatRoomRequest.PostObject, PostCreateVoiceChatRoomRequest.ResponceObject>
{
	public override bool IsAuthorize => true;

	public class PostObject
	{
		[JsonProperty("visitorNumber")]
		public int VisitorNumber;
		[JsonProperty("type")]
		public string Type;
		[JsonProperty("id")]
		public int Id;
	}

	[Serializable]
	public class ResponceObject : ResponceObjectBase
	{
		[JsonProperty("message")]
		public string Message;
		[JsonProperty("data")]
		public RoomInfo[] Rooms;
	}
}

[Serializable]
public class RoomInfo
{
	public int clients;
	/// <summary>
	/// Declared as object so that whatever JSON value arrives, such as a number or null, is kept as
	/// is; callers must check its runtime type before using it.
	/// </summary>
	public object maxClients;
	public string name;
	public string roomId;
}
