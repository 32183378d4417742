// Stands in for the game's voice room server ("VOICE_Room-" + the share ride's id): the voice SDK's signalling, no
// audio. A client's "publish" ({peerId, data: its name}) makes it a publisher: the others hear NEW_PUBLISHER
// ({publisherId, username}) and it hears the publishers already there. "subscribe"/"unsubscribe" ({peerId: the
// publisher}) are kept per client; "unpublish", or the client's leave, ends its publishing: the others hear
// PUBLISHER_CLOSED ({publisherId}).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
	public class VoiceRoomHandler : RoomHandler
	{
		public const string Prefix = "VOICE_";

		private readonly Dictionary<string, string> publishers = new Dictionary<string, string>();

		// The publishers each client has subscribed to, by the client's session id.
		public Dictionary<string, HashSet<string>> Subscriptions { get; } = new Dictionary<string, HashSet<string>>();

		public override void OnJoin(RoomClient client, JObject options) => Subscriptions[client.SessionId] = new HashSet<string>();

		public override void OnLeave(RoomClient client, bool consented)
		{
			Subscriptions.Remove(client.SessionId);
			Close(client.SessionId);
		}

		public override void OnMessage(RoomClient client, string type, JToken payload)
		{
			var peerId = (string)payload?["peerId"];
			switch (type)
			{
				case "publish":
					foreach (var each in publishers)
						client.Send("NEW_PUBLISHER", new JObject { ["publisherId"] = each.Key, ["username"] = each.Value });
					publishers[client.SessionId] = (string)payload?["data"];
					Broadcast("NEW_PUBLISHER", new JObject { ["publisherId"] = client.SessionId, ["username"] = (string)payload?["data"] }, client);
					break;
				case "unpublish": Close(client.SessionId); break;
				case "subscribe": Subscriptions[client.SessionId].Add(peerId); break;
				case "unsubscribe": Subscriptions[client.SessionId].Remove(peerId); break;
			}
		}

		private void Close(string sessionId)
		{
			if (publishers.Remove(sessionId))
				Broadcast("PUBLISHER_CLOSED", new JObject { ["publisherId"] = sessionId });
		}
	}
}
