// Stands in for the game's room server: the game room's ghosts, NPCs and landmarks. A room made with "recordId" (a ride
// result: the rider's own best), "ghostId" (a pro ghost) or "npc" (result ids) in its options gets those rides as players
// of type "ghost" / "npc" ahead of the riders (the game pairs its ghost list with the riders in that order), read from
// the game server stand-in (GET rooms/records/{id}, rooms/ghosts/{id}); each replays its recorded time over this course
// at an even pace, starts with the riders and finishes with a rank but no result of its own. The course's places (the
// map file's PlaceList) are announced to all as a MESSAGE "FAMOUS_PLACE" when a rider or ghost passes one's video time.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
	public partial class GameRoomHandler
	{
		private readonly HashSet<string> replays = new HashSet<string>();
		private readonly HashSet<(string sessionId, int place)> passed = new HashSet<(string, int)>();
		private JArray places;

		private void AddReplays(JObject options)
		{
			var owner = options.Value<int?>("userId") ?? 0;
			if (options["recordId"] != null) AddReplay("ghost", Get("rooms/records/" + options["recordId"]), "playerName", owner);
			if (options["ghostId"] != null) AddReplay("ghost", Get("rooms/ghosts/" + options["ghostId"]), "displayName", owner);
			foreach (var id in options["npc"] ?? new JArray())
				AddReplay("npc", Get("rooms/records/" + id), "playerName", owner);
		}

		private void AddReplay(string type, JToken record, string nameField, int owner)
		{
			var players = Collection("players");
			var player = System.Activator.CreateInstance(players.ItemType);
			var sessionId = type + "_" + record["id"];
			var length = points[points.Count - 1].distance;
			SetField(player, "sessionId", sessionId);
			SetField(player, "name", (string)record[nameField]);
			SetField(player, "userId", record.Value<float?>("userId") ?? 0);
			SetField(player, "iconId", record.Value<float?>("iconId") ?? 0);
			SetField(player, "iconUrl", (string)record["iconUrl"]);
			SetField(player, "type", type);
			SetField(player, "owner", (float)owner);
			SetField(player, "state", "ready");
			// The recorded time (ms) over this course's length, as km/h.
			SetField(player, "speed", length / ((float)record["time"] / 1000) * 3.6f);
			replays.Add(sessionId);
			riders[sessionId] = new Rider { Player = player, UserId = record.Value<int?>("userId") ?? 0 };
			players.Set(sessionId, player);
		}

		// Each rider (or ghost) that has passed a place's video time since the last frame is announced once.
		private void AnnouncePlaces()
		{
			places ??= (JArray)Get("courses/" + courseId + "/map.json")["CourseInfo"]["PlaceList"];
			foreach (var pair in riders.ToArray())
				for (var i = 0; i < places.Count; i++)
				{
					var player = pair.Value.Player;
					if ((float)GetField(player, "videoTime") < (float)places[i]["VideoTime"] || !passed.Add((pair.Key, i))) continue;
					Broadcast("MESSAGE", new JObject
					{
						["type"] = "FAMOUS_PLACE", ["place"] = places[i],
						["data"] = new JObject
						{
							["userId"] = (float)GetField(player, "userId"), ["name"] = (string)GetField(player, "name"),
							["rank"] = (int)GetField(player, "rank"), ["distance"] = (float)GetField(player, "distance"),
						},
					});
				}
		}
	}
}
