// Stands in for the game's room server: a share ride's lobby ("SHARE_RIDE_LOBBY_<id>"). It keeps the riders who
// entered (by session id, with the user id they joined with and their ready state), tells the others of a rider
// who enters (PLAYER_JOIN) or leaves (PLAYER_LEAVE), hands a joiner the riders (GET_PLAYERS) with its first count,
// a second after it entered (once its lobby panel has listed the booked riders), relays READY and
// UNDO_READY with all riders, and sends the milliseconds left to the ride's start each second (COUNT_DOWN) down to
// 0. The start is read once, when the room is made, from the game server stand-in (GET rooms/share-rides/{id});
// a test may move StartAt.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
	public class ShareRideLobbyHandler : RoomHandler
	{
		public const string Prefix = "SHARE_RIDE_LOBBY_";

		public class LobbyPlayer
		{
			public bool isReady;
			public string sessionId;
			public int userId;
		}

		private readonly Dictionary<string, LobbyPlayer> players = new Dictionary<string, LobbyPlayer>();
		private readonly List<RoomClient> joiners = new List<RoomClient>();
		private float sinceCount = 1f;
		private bool counted;

		public DateTime StartAt { get; set; }

		public override void OnCreate(JObject options) => StartAt = ReadStart(RoomName.Substring(Prefix.Length));

		public override void OnJoin(RoomClient client, JObject options)
		{
			var player = new LobbyPlayer { sessionId = client.SessionId, userId = options.Value<int?>("userId") ?? 0 };
			players[client.SessionId] = player;
			Broadcast("PLAYER_JOIN", player, client);
			joiners.Add(client);
			sinceCount = 0;
		}

		public override void OnLeave(RoomClient client, bool consented)
		{
			joiners.Remove(client);
			if (!players.Remove(client.SessionId, out var player)) return;
			Broadcast("PLAYER_LEAVE", player);
		}

		public override void OnMessage(RoomClient client, string type, JToken payload)
		{
			if (type != "READY" && type != "UNDO_READY") return;
			players[client.SessionId].isReady = type == "READY";
			Broadcast(type, players);
		}

		public override void OnUpdate(float deltaTime)
		{
			if (counted || (sinceCount += deltaTime) < 1f) return;
			sinceCount = 0;
			foreach (var joiner in joiners) joiner.Send("GET_PLAYERS", players);
			joiners.Clear();
			var left = Math.Max(0, (int)(StartAt - DateTime.UtcNow).TotalMilliseconds);
			Broadcast("COUNT_DOWN", new { countDown = left });
			counted = left == 0;
		}

		private static DateTime ReadStart(string id) =>
			Get("rooms/share-rides/" + id).Value<DateTime>("startAt").ToUniversalTime();
	}
}
