// Stands in for the game's room server: the chat beside a live stream ("LIVE_CHAT_ROOM"). It keeps the riders who
// joined in its state's "players" map (by session id, with the name, user id and icon they joined with) and adds each
// "sendChat" {content} to the state's "chatMessages" with its sender, so every rider in the room sees it. The state
// type is the client's (ChatRoomState), so its entries are made by reflection.
using System;
using Colyseus.Schema;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
	public class LiveChatRoomHandler : RoomHandler
	{
		public const string Name = "LIVE_CHAT_ROOM";

		private float sinceCreated;

		public override void OnJoin(RoomClient client, JObject options)
		{
			var players = Collection("players");
			var player = Activator.CreateInstance(players.ItemType);
			Field(player, "sessionId", client.SessionId);
			Field(player, "userId", options.Value<float?>("userId") ?? 0);
			Field(player, "name", options.Value<string>("name"));
			Field(player, "iconId", options.Value<float?>("iconId") ?? 0);
			players.Set(client.SessionId, player);
			client.UserData = player;
		}

		public override void OnLeave(RoomClient client, bool consented) => Collection("players").Remove(client.SessionId);

		public override void OnMessage(RoomClient client, string type, JToken payload)
		{
			if (type != "sendChat") return;
			var messages = Collection("chatMessages");
			var message = Activator.CreateInstance(messages.ItemType);
			Field(message, "sender", client.UserData);
			Field(message, "content", payload?.Value<string>("content"));
			Field(message, "sendTime", sinceCreated);
			var count = 0;
			foreach (var _ in messages.Entries) count++;
			messages.Set(count, message);
		}

		public override void OnUpdate(float deltaTime) => sinceCreated += deltaTime;

		private ISchemaCollection Collection(string name) => (ISchemaCollection)State.GetType().GetField(name).GetValue(State);

		private static void Field(object target, string name, object value) => target.GetType().GetField(name)?.SetValue(target, value);
	}
}
