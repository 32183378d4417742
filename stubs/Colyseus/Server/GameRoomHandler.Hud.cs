// Stands in for the game's room server: the game room's messages for the ride's HUD. LIKE_PLAYER {sessionId} is handed
// to the liked rider (as LIKE_PLAYER with the liker's session id); every rider hears a "MESSAGE" (the client's
// MessageData: type, data {userId, name, rank, distance}, place) when a rider finishes (PLAYER_FINISH), leaves
// (PLAYER_LEAVE, with REMOVE_PLAYER and its session id) or passes one of the course's places (FAMOUS_PLACE, at the
// place's VideoTime, from the map file's PlaceList). Each client leaves out the messages about its own rider.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
	public partial class GameRoomHandler
	{
		private readonly Dictionary<Rider, float> passedVideoTime = new Dictionary<Rider, float>();
		private JArray places;

		private void ReadPlaces() => places = (JArray)Get("courses/" + courseId + "/map.json")["CourseInfo"]["PlaceList"] ?? new JArray();

		private void OnHudMessage(RoomClient client, string type, JToken payload)
		{
			if (type != "LIKE_PLAYER") return;
			var sessionId = (string)payload?["sessionId"];
			Clients.FirstOrDefault(c => c.SessionId == sessionId)?.Send("LIKE_PLAYER", client.SessionId);
		}

		private void OnHudLeave(string sessionId)
		{
			if (!riders.TryGetValue(sessionId, out var rider)) return;
			passedVideoTime.Remove(rider);
			Announce("PLAYER_LEAVE", rider);
			Broadcast("REMOVE_PLAYER", sessionId);
		}

		// The places whose VideoTime the rider's video time reached since the last frame.
		private void PassPlaces(Rider rider)
		{
			var now = (float)GetField(rider.Player, "videoTime");
			passedVideoTime.TryGetValue(rider, out var before);
			passedVideoTime[rider] = now;
			foreach (var place in places ?? new JArray())
				if ((float)place["VideoTime"] > before && (float)place["VideoTime"] <= now)
					Announce("FAMOUS_PLACE", rider, (JObject)place);
		}

		private void Announce(string type, Rider rider, JObject place = null)
		{
			var player = rider.Player;
			Broadcast("MESSAGE", new JObject
			{
				["type"] = type, ["place"] = place,
				["data"] = new JObject
				{
					["userId"] = rider.UserId, ["name"] = (string)GetField(player, "name"),
					["rank"] = (int)GetField(player, "rank"), ["distance"] = (float)GetField(player, "distance"),
				},
			});
		}
	}
}
