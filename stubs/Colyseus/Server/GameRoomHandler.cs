// Stands in for the game's room server: the ride's game room ("TRAINING_", "FREERIDE_", "EVENT_", "RACE_", "SHARE_RIDE_", "VR_" + id). When made
// it reads the course's map file from the game server stand-in (GET courses/{id}/map.json at the "domain" of the game's
// server settings) and lays its points out in metres from the first point (x east, y up, z north), sent as JSON in the
// state's gameData, one per GeometryList point. It keeps the options, each rider in "players" by session id (name,
// userId, icon, state "waiting" → "ready" → "playing" → "finish") and "entities" from CREATE_ENTITY/UPDATE_ENTITY.
// START starts the ride (START to all, or to a later sender); each frame a playing rider goes on by the speed (km/h)
// of its last UPDATE_POSITION: distance, indexRoad, position, videoTime, time (ms), and all are ranked by distance.
// Past the last point the rider finishes: its result is recorded by the game server (POST rooms/results) and sent to
// it as FINISH_GAME. The state type is the client's (GameRoomState), so it is reached by field name.
using System;
using System.Collections.Generic;
using System.Linq;
using Colyseus.Schema;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
	public partial class GameRoomHandler : RoomHandler
	{
		private class Rider
		{
			public object Player;
			public int UserId;
			public readonly List<float> Speed = new List<float>(), Power = new List<float>(), Cadence = new List<float>(),
				HeartRate = new List<float>(), LacticAcid = new List<float>();
			public float Calories, Pwr;
		}

		private readonly Dictionary<string, Rider> riders = new Dictionary<string, Rider>();
		private readonly List<(float x, float y, float z, float distance, float videoTime)> points = new List<(float, float, float, float, float)>();
		private int courseId;
		private int finished;
		private bool racing;

		public JObject Options { get; private set; }

		public override void OnCreate(JObject options)
		{
			Options = options;
			courseId = CourseIdOf(RoomName.Substring(RoomName.LastIndexOf('_') + 1));
			var geometry = (JArray)Get("courses/" + courseId + "/map.json")["CourseInfo"]["GeometryList"];
			var first = geometry[0];
			double lat0 = (double)first["Latitude"], lon0 = (double)first["Longitude"], alt0 = (double)first["Altitude"];
			const double metresPerDegree = 6371000 * Math.PI / 180;
			foreach (var point in geometry)
				points.Add(((float)(((double)point["Longitude"] - lon0) * metresPerDegree * Math.Cos(lat0 * Math.PI / 180)),
					(float)((double)point["Altitude"] - alt0), (float)(((double)point["Latitude"] - lat0) * metresPerDegree),
					(float)point["Distance"], (float)point["VideoTime"]));
			SetField(State, "id", courseId);
			SetField(State, "name", RoomName);
			SetField(State, "mode", RoomName.Substring(0, RoomName.LastIndexOf('_')));
			SetField(State, "gameData", new JArray(points.Select(p => new JObject { ["x"] = p.x, ["y"] = p.y, ["z"] = p.z })).ToString());
			WaitForTheStart();
			AddReplays(options);
			ReadPlaces();
		}

		public override void OnJoin(RoomClient client, JObject options)
		{
			if (Rejoin(client)) return;
			if (JoinSpectator(client, options)) return;
			var players = Collection("players");
			var player = Activator.CreateInstance(players.ItemType);
			SetField(player, "sessionId", client.SessionId);
			SetField(player, "name", (string)options["name"]);
			SetField(player, "userId", options.Value<float?>("userId") ?? 0);
			SetField(player, "iconId", options.Value<float?>("iconId") ?? 0);
			SetField(player, "iconUrl", (string)options["iconUrl"]);
			SetField(player, "type", "player");
			SetField(player, "state", "waiting");
			riders[client.SessionId] = new Rider { Player = player, UserId = options.Value<int?>("userId") ?? 0 };
			players.Set(client.SessionId, player);
			Rank();
		}

		public override void OnLeave(RoomClient client, bool consented)
		{
			if (KeepDropped(client, consented)) return;
			OnHudLeave(client.SessionId);
			riders.Remove(client.SessionId);
			Collection("players").Remove(client.SessionId);
			Collection("entities").Remove("Player_" + client.SessionId);
			Collection("spectators").Remove(client.SessionId);
		}

		public override void OnMessage(RoomClient client, string type, JToken payload)
		{
			if (SpectatorMessage(client, type) || !riders.TryGetValue(client.SessionId, out var rider)) return;
			switch (type)
			{
				case "READY":
					SetField(rider.Player, "state", "ready");
					break;
				case "CREATE_ENTITY":
				case "UPDATE_ENTITY":
					SetEntity((JObject)payload);
					break;
				case "START":
					if (racing)
					{
						SetField(rider.Player, "state", "playing");
						client.Send("START");
						break;
					}
					racing = true;
					SetField(State, "isRacing", true);
					foreach (var each in riders.Values) SetField(each.Player, "state", "playing");
					Broadcast("START");
					break;
				case "item": OnItem(client, payload); break;
				case "UPDATE_POSITION":
					if ((string)GetField(rider.Player, "state") == "finish") break;
					foreach (var name in new[] { "speed", "power", "calories", "cadence", "heartRate", "lacticAcid", "pwr" })
						SetField(rider.Player, name, payload.Value<float?>(name) ?? 0);
					var rotation = GetField(rider.Player, "rotation");
					foreach (var axis in new[] { "x", "y", "z" }) SetField(rotation, axis, payload["rotation"]?.Value<float?>(axis) ?? 0);
					rider.Speed.Add(payload.Value<float>("speed"));
					rider.Power.Add(payload.Value<float>("power"));
					rider.Cadence.Add(payload.Value<float>("cadence"));
					rider.HeartRate.Add(payload.Value<float>("heartRate"));
					rider.LacticAcid.Add(payload.Value<float>("lacticAcid"));
					rider.Calories = payload.Value<float>("calories");
					rider.Pwr = payload.Value<float>("pwr");
					break;
				default: OnHudMessage(client, type, payload); break;
			}
		}

		public override void OnUpdate(float deltaTime)
		{
			SendWaitingTime(deltaTime);
			if (!racing) return;
			foreach (var pair in riders.ToArray())
			{
				var player = pair.Value.Player;
				if ((string)GetField(player, "state") != "playing") continue;
				SetField(player, "time", (float)GetField(player, "time") + deltaTime * 1000);
				var distance = (float)GetField(player, "distance") + (float)GetField(player, "speed") / 3.6f * deltaTime;
				var last = points[points.Count - 1];
				if (distance >= last.distance) distance = last.distance;
				var index = Math.Max(0, points.FindLastIndex(p => p.distance <= distance));
				var next = points[Math.Min(index + 1, points.Count - 1)];
				var from = points[index];
				var t = next.distance > from.distance ? (distance - from.distance) / (next.distance - from.distance) : 0;
				SetField(player, "distance", distance);
				SetField(player, "indexRoad", index);
				SetField(player, "videoTime", from.videoTime + (next.videoTime - from.videoTime) * t);
				var position = GetField(player, "position");
				SetField(position, "x", from.x + (next.x - from.x) * t);
				SetField(position, "y", from.y + (next.y - from.y) * t);
				SetField(position, "z", from.z + (next.z - from.z) * t);
				PassPlaces(pair.Value);
				if (distance >= last.distance) Finish(pair.Key, pair.Value);
			}
			Rank();
		}

		// Finished riders keep their finishing rank; the others follow by distance. (Each rider is one object of
		// "players", which the client reads; the state's "ranking" map stays empty.)
		private void Rank()
		{
			var rank = finished;
			foreach (var pair in riders.Where(r => (string)GetField(r.Value.Player, "state") != "finish")
				.OrderByDescending(r => (float)GetField(r.Value.Player, "distance")))
				SetField(pair.Value.Player, "rank", ++rank);
		}

		private void Finish(string sessionId, Rider rider)
		{
			var player = rider.Player;
			SetField(player, "state", "finish");
			SetField(player, "rank", ++finished);
			if (replays.Contains(sessionId)) return;
			var result = new JObject
			{
				["userId"] = rider.UserId, ["courseId"] = courseId, ["calories"] = rider.Calories,
				["mileages"] = (float)GetField(player, "distance"), ["time"] = (float)GetField(player, "time"),
				["speed"] = new JArray(rider.Speed), ["power"] = new JArray(rider.Power), ["cadence"] = new JArray(rider.Cadence),
				["heartRate"] = new JArray(rider.HeartRate), ["lacticAcid"] = new JArray(rider.LacticAcid),
				["powerMax"] = rider.Power.DefaultIfEmpty(0).Max(), ["speedMax"] = rider.Speed.DefaultIfEmpty(0).Max(), ["pwr"] = rider.Pwr,
				["ranking"] = finished, ["point"] = 0, ["rank"] = "", ["isUpRank"] = false, ["playerName"] = (string)GetField(player, "name"),
			};
			var recorded = Post("rooms/results", result);
			Announce("PLAYER_FINISH", rider);
			Clients.FirstOrDefault(c => c.SessionId == sessionId)?.Send("FINISH_GAME", recorded);
		}

		private void SetEntity(JObject data)
		{
			var entities = Collection("entities");
			var id = (string)data["id"];
			var entity = entities.Entries.FirstOrDefault(e => (string)e.Key == id).Value ?? Activator.CreateInstance(entities.ItemType);
			SetField(entity, "id", id);
			SetField(entity, "type", (string)data["type"]);
			var attributes = (ISchemaCollection)GetField(entity, "attributes");
			foreach (var pair in (JObject)data["attributes"] ?? new JObject())
			{
				var attribute = attributes.Entries.FirstOrDefault(e => (string)e.Key == pair.Key).Value;
				if (attribute == null)
				{
					attribute = Activator.CreateInstance(attributes.ItemType);
					attributes.Set(pair.Key, attribute);
				}
				SetField(attribute, "dataType", (string)pair.Value["dataType"]);
				SetField(attribute, "dataValue", (string)pair.Value["dataValue"]);
			}
			if (!entities.Entries.Any(e => (string)e.Key == id)) entities.Set(id, entity);
		}

		private ISchemaCollection Collection(string name) => (ISchemaCollection)GetField(State, name);

		private static object GetField(object target, string name) => target.GetType().GetField(name).GetValue(target);

		private static void SetField(object target, string name, object value) => target.GetType().GetField(name).SetValue(target, value);
	}
}
