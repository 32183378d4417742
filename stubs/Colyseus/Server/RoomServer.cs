// The room server behind the Colyseus client stand-in (DESIGN.md section 6), in the same process: a registry
// of room handlers by room name, the open rooms, and the frame pump that hands client messages to the rooms,
// lets them run, and delivers their messages and state changes to the clients on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Colyseus.Server
{
	public static class RoomServer
	{
		internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
		internal static readonly JsonSerializer JsonSerializer = JsonSerializer.Create(Json);

		private static readonly Dictionary<string, Func<RoomHandler>> definitions = new Dictionary<string, Func<RoomHandler>>
		{
			["WORLDROOM"] = () => new WorldRoomHandler(),
			[ShareRideLobbyHandler.Prefix + "*"] = () => new ShareRideLobbyHandler(),
			[LiveChatRoomHandler.Name] = () => new LiveChatRoomHandler(),
			["TRAINING_*"] = () => new GameRoomHandler(),
			["FREERIDE_*"] = () => new GameRoomHandler(),
			["EVENT_*"] = () => new GameRoomHandler(),
			["RACE_*"] = () => new GameRoomHandler(),
			["SHARE_RIDE_*"] = () => new GameRoomHandler(),
			["VR_*"] = () => new GameRoomHandler(),
			[VoiceRoomHandler.Prefix + "*"] = () => new VoiceRoomHandler(),
		};
		private static readonly List<RoomHandler> rooms = new List<RoomHandler>();
		private static int nextId;
		private static RoomServerPump pump;
		// Clients the server closed: they get their last messages and OnLeave at the next frame.
		internal static readonly List<RoomClient> Closing = new List<RoomClient>();

		public static IReadOnlyList<RoomHandler> Rooms => rooms;

		// Rooms of this name are made by factory (a name ending in * stands for every name it begins); a name with no
		// definition gets a plain RoomHandler.
		public static void Define(string roomName, Func<RoomHandler> factory) => definitions[roomName] = factory;

		// A new start of the program: the rooms of the one before are gone with its connections.
		public static void Reset()
		{
			rooms.Clear();
			Closing.Clear();
		}

		internal static RoomHandler Find(string roomName, string roomId) =>
			rooms.FirstOrDefault(r => roomId != null ? r.RoomId == roomId : r.RoomName == roomName && !r.Locked);

		internal static RoomHandler Create(string roomName)
		{
			if (string.IsNullOrEmpty(roomName)) throw new ArgumentException("no room name given");
			var factory = definitions.TryGetValue(roomName, out var named) ? named
				: definitions.FirstOrDefault(d => d.Key.EndsWith("*") && roomName.StartsWith(d.Key.TrimEnd('*'))).Value;
			var handler = factory != null ? factory() : new RoomHandler();
			handler.RoomName = roomName;
			handler.RoomId = $"{roomName}-{++nextId}";
			rooms.Add(handler);
			return handler;
		}

		internal static RoomClient Connect(RoomHandler handler, IClientRoom room, JObject options, string sessionId)
		{
			if (pump == null)
			{
				pump = new GameObject("RoomServer") { hideFlags = HideFlags.HideAndDontSave }.AddComponent<RoomServerPump>();
				UnityEngine.Object.DontDestroyOnLoad(pump.gameObject);
			}
			// A room whose OnCreate or OnJoin throws refuses the join (and a new room is dropped).
			var client = new RoomClient(room, sessionId ?? Guid.NewGuid().ToString("N").Substring(0, 9));
			try
			{
				if (!handler.Created)
				{
					handler.Created = true;
					handler.OnCreate(options);
				}
				handler.clients.Add(client);
				handler.OnJoin(client, options);
			}
			catch
			{
				handler.clients.Remove(client);
				if (handler.clients.Count == 0) rooms.Remove(handler);
				throw;
			}
			return client;
		}

		internal static void Disconnect(RoomClient client, bool consented)
		{
			var handler = rooms.FirstOrDefault(r => r.clients.Contains(client));
			if (handler == null) return;
			handler.clients.Remove(client);
			handler.OnLeave(client, consented);
			if (handler.clients.Count == 0 && handler.AutoDispose) Dispose(handler);
		}

		internal static void Dispose(RoomHandler handler)
		{
			if (!rooms.Remove(handler)) return;
			foreach (var client in handler.clients.ToArray()) client.Leave(4000);
			handler.OnDispose();
		}

		internal static JToken ToToken(object message) =>
			message == null ? null : message as JToken ?? JToken.FromObject(message, JsonSerializer);

		// One frame: client messages to the rooms, the rooms' own update, then everything back to the clients.
		public static void Update(float deltaTime)
		{
			foreach (var handler in rooms.ToArray())
			{
				foreach (var client in handler.clients.ToArray())
				{
					while (client.inbox.TryDequeue(out var message))
					{
						var (type, payload) = message;
						try { handler.OnMessage(client, type, payload); }
						catch (Exception e)
						{
							Debug.LogException(e);
							client.outbox.Enqueue(() => client.Room.Errored(1011, e.Message));
						}
					}
				}
				try { handler.OnUpdate(deltaTime); }
				catch (Exception e) { Debug.LogException(e); }
			}
			foreach (var handler in rooms.ToArray())
				foreach (var client in handler.clients.ToArray())
					client.Flush();
			var closing = Closing.ToArray();
			Closing.Clear();
			foreach (var client in closing) client.Flush();
		}
	}

	internal class RoomServerPump : MonoBehaviour
	{
		private void Update() => RoomServer.Update(Time.deltaTime);
	}
}
