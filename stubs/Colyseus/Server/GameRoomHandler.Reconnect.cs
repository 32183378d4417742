// Stands in for the game's room server, the game room's reconnection (as a Colyseus room allows a reconnection): a
// rider whose connection drops (a leave it did not consent to, e.g. RoomClient.Leave(1006) as a network drop) keeps its
// player, place and readings, and the room stays open for it; its reconnection under the same session id takes the
// player back, and a racing room sends it START again, as to a later sender.
using System.Collections.Generic;

namespace Colyseus.Server
{
	public partial class GameRoomHandler
	{
		private readonly HashSet<string> dropped = new HashSet<string>();

		// OnLeave's hook: true when the rider is kept for its reconnection.
		private bool KeepDropped(RoomClient client, bool consented)
		{
			if (consented || !riders.ContainsKey(client.SessionId)) return false;
			dropped.Add(client.SessionId);
			AutoDispose = false;
			return true;
		}

		// OnJoin's hook: true when the joiner is a dropped rider come back.
		private bool Rejoin(RoomClient client)
		{
			if (!dropped.Remove(client.SessionId)) return false;
			AutoDispose = dropped.Count == 0;
			if (racing) client.Send("START");
			return true;
		}
	}
}
