// Stands in for the game's room server: the other ways into the ride's game room. A share ride's room
// ("SHARE_RIDE_" + the ride's id) rides the ride's course and has its host, which the game server tells (GET rooms/share-rides/{id}).
// An event's or race's room ("EVENT_", "RACE_" + the course id) waits for the course's start (GET rooms/courses/{id}):
// once a second it sends each client WAITING_TIME, the milliseconds left (0 once the start is past, until the ride
// starts), and the riders' START follows as in the other rooms. A client of clientType "SPECTATOR" rides nothing: it
// is kept in the state's "spectators" (name, sessionId), not in "players", and its START is answered to it alone, so
// that it sees the riders.
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
	public partial class GameRoomHandler
	{
		private DateTime? startAt;
		private float untilWaitingTime;

		// A share ride's room rides its ride's course and has its host.
		private int CourseIdOf(string id)
		{
			if (!RoomName.StartsWith("SHARE_RIDE_")) return int.Parse(id);
			var ride = Get("rooms/share-rides/" + id);
			SetField(State, "hostId", (int)ride["hostId"]);
			return (int)ride["courseId"];
		}

		private void WaitForTheStart()
		{
			if (!RoomName.StartsWith("EVENT_") && !RoomName.StartsWith("RACE_")) return;
			var startDate = (string)Get("rooms/courses/" + courseId)["startDate"];
			startAt = DateTime.Parse(startDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
			SetField(State, "startDate", startDate);
		}

		private void SendWaitingTime(float deltaTime)
		{
			if (startAt == null || racing || (untilWaitingTime -= deltaTime) > 0) return;
			untilWaitingTime = 1;
			var waitingTime = (float)Math.Max(0, Math.Round((startAt.Value - DateTime.UtcNow).TotalMilliseconds));
			SetField(State, "waitingTime", waitingTime);
			Broadcast("WAITING_TIME", waitingTime);
		}

		private bool JoinSpectator(RoomClient client, JObject options)
		{
			if ((string)options["clientType"] != "SPECTATOR") return false;
			var spectators = Collection("spectators");
			var spectator = Activator.CreateInstance(spectators.ItemType);
			SetField(spectator, "name", (string)options["name"]);
			SetField(spectator, "sessionId", client.SessionId);
			spectators.Set(client.SessionId, spectator);
			return true;
		}

		private bool SpectatorMessage(RoomClient client, string type)
		{
			if (riders.ContainsKey(client.SessionId)) return false;
			if (type == "START") client.Send("START");
			return true;
		}
	}
}
