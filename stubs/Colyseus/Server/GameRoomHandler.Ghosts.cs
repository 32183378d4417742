// Stands in for the game's room server: the game room's ghosts and NPCs. A room made with "recordId" (a ride
// result: the rider's own best), "ghostId" (a pro ghost) or "npc" (result ids) in its options gets those rides as players
// of type "ghost" / "npc" ahead of the riders (the game pairs its ghost list with the riders in that order), read from
// the game server stand-in (GET rooms/records/{id}, rooms/ghosts/{id}); each replays its recorded time over this course
// at an even pace, starts with the riders and finishes with a rank but no result of its own (the places it passes are
// announced as a rider's are, GameRoomHandler.Hud.cs).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
	public partial class GameRoomHandler
	{
		private readonly HashSet<string> replays = new HashSet<string>();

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
	}
}
