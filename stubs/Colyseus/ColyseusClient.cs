// Stand-in for the Colyseus Unity SDK client (namespace Colyseus): ColyseusClient and ColyseusRoom<T>.
// No socket is opened: the endpoint is only kept, and every room is served by the in-process room server
// (Server/RoomServer.cs). Each client room keeps its own copy of the room state. Messages, state changes and
// leave/error events reach the client on the main thread, from the frame pump.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Colyseus.Server;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Colyseus
{
	public class ColyseusClient
	{
		public string Endpoint { get; }

		public ColyseusClient(string endpoint)
		{
			Endpoint = endpoint;
		}

		// There is no matchmaker: Join finds an open room of that name or creates one.
		public Task<ColyseusRoom<T>> Join<T>(string roomName, Dictionary<string, object> options = null) =>
			Connect<T>(() => RoomServer.Find(roomName, null) ?? RoomServer.Create(roomName), options);

		public Task<ColyseusRoom<T>> JoinOrCreate<T>(string roomName, Dictionary<string, object> options = null) => Join<T>(roomName, options);

		public Task<ColyseusRoom<T>> Create<T>(string roomName, Dictionary<string, object> options = null) =>
			Connect<T>(() => RoomServer.Create(roomName), options);

		public Task<ColyseusRoom<T>> JoinById<T>(string roomId, Dictionary<string, object> options = null) =>
			Connect<T>(() => RoomServer.Find(null, roomId), options);

		public Task<ColyseusRoom<T>> Reconnect<T>(string roomId, string sessionId) =>
			Connect<T>(() => RoomServer.Find(null, roomId), null, sessionId);

		private Task<ColyseusRoom<T>> Connect<T>(Func<RoomHandler> findRoom, Dictionary<string, object> options, string sessionId = null)
		{
			try
			{
				var handler = findRoom() ?? throw new Exception("no room found with the given id");
				var room = new ColyseusRoom<T>(handler);
				room.Connection = RoomServer.Connect(handler, room, options == null ? new JObject() : JObject.FromObject(options, RoomServer.JsonSerializer), sessionId);
				return Task.FromResult(room);
			}
			catch (Exception e)
			{
				return Task.FromException<ColyseusRoom<T>>(e);
			}
		}
	}

	// What the room server needs from a client room, whatever its state type.
	internal interface IClientRoom
	{
		void Deliver(string type, JToken message);
		void Closed(int code);
		void Errored(int code, string message);
		void Opened();
		void Frame();
	}

	public class ColyseusRoom<T> : IClientRoom
	{
		private readonly Dictionary<string, Action<JToken>> handlers = new Dictionary<string, Action<JToken>>();
		private readonly StateMirror mirror = new StateMirror();
		private readonly RoomHandler handler;
		private bool joinedRaised;
		private bool stateSeen;
		internal RoomClient Connection;

		public event Action OnJoin;
		public event Action<int> OnLeave;
		public event Action<int, string> OnError;
		public event Action<T, bool> OnStateChange;

		public string Id { get; }
		public string Name { get; }
		// A dropped room keeps its session id, which a reconnection gives back.
		public string SessionId => Connection?.SessionId ?? droppedSessionId;
		private string droppedSessionId;
		public T State { get; }

		internal ColyseusRoom(RoomHandler handler)
		{
			this.handler = handler;
			Id = handler.RoomId;
			Name = handler.RoomName;
			if (handler.State == null && typeof(Schema.Schema).IsAssignableFrom(typeof(T)))
				handler.State = (Schema.Schema)Activator.CreateInstance(typeof(T));
			if (typeof(T).GetConstructor(Type.EmptyTypes) != null) State = Activator.CreateInstance<T>();
		}

		public Task Send(string type, object message = null)
		{
			Connection?.ToServer(type, message);
			return Task.CompletedTask;
		}

		public void OnMessage<MessageType>(string type, Action<MessageType> handler)
		{
			handlers[type] = token => handler(token == null ? default(MessageType) : token.ToObject<MessageType>(RoomServer.JsonSerializer));
		}

		public Task Leave(bool consented = true)
		{
			if (Connection != null)
			{
				var connection = Connection;
				Connection = null;
				RoomServer.Disconnect(connection, consented);
				OnLeave?.Invoke(consented ? 1000 : 1006);
			}
			return Task.CompletedTask;
		}

		void IClientRoom.Deliver(string type, JToken message)
		{
			if (handlers.TryGetValue(type, out var handler)) handler(message);
			else Debug.LogWarning($"Colyseus: no OnMessage handler for \"{type}\" in room \"{Name}\"");
		}

		void IClientRoom.Closed(int code)
		{
			droppedSessionId = Connection?.SessionId;
			Connection = null;
			OnLeave?.Invoke(code);
		}

		void IClientRoom.Errored(int code, string message) => OnError?.Invoke(code, message);

		void IClientRoom.Opened()
		{
			if (joinedRaised || Connection == null) return;
			joinedRaised = true;
			OnJoin?.Invoke();
		}

		void IClientRoom.Frame()
		{
			if (Connection == null) return;
			if (State is Schema.Schema schema && handler.State != null && (mirror.Sync(handler.State, schema) || !stateSeen))
			{
				bool first = !stateSeen;
				stateSeen = true;
				OnStateChange?.Invoke(State, first);
			}
		}
	}
}
