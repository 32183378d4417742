// Stands in for the game's room server: the world room ("WORLDROOM") that every rider joins at the quick
// start. It keeps the joined riders in its state's "players" map, by session id, and drops them when they
// leave. The state type is the client's (WorldRoomState), so its entries are made by reflection.
using System;
using Colyseus.Schema;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
	public class WorldRoomHandler : RoomHandler
	{
		public override void OnJoin(RoomClient client, JObject options)
		{
			var players = Players();
			var player = Activator.CreateInstance(players.ItemType);
			player.GetType().GetField("sessionId")?.SetValue(player, client.SessionId);
			players.Set(client.SessionId, player);
		}

		public override void OnLeave(RoomClient client, bool consented) => Players().Remove(client.SessionId);

		private ISchemaCollection Players() => (ISchemaCollection)State.GetType().GetField("players").GetValue(State);
	}
}
