// The base class of room logic for the in-process room server stand-in (like a Colyseus server Room):
// override OnCreate/OnJoin/OnLeave/OnMessage/OnUpdate and mutate State; the clients see the changes at the
// next frame. RoomHandler itself is the empty room that serves a room name nobody defined.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
	public class RoomHandler
	{
		internal readonly List<RoomClient> clients = new List<RoomClient>();
		internal bool Created;

		public string RoomId { get; internal set; }
		public string RoomName { get; internal set; }
		// The server's state (each client room keeps its own copy); left null, it becomes a new instance of the
		// first joiner's state type.
		public Schema.Schema State { get; set; }
		public IReadOnlyList<RoomClient> Clients => clients;
		// A locked room is not found by Join, only by JoinById.
		public bool Locked { get; set; }
		public bool AutoDispose { get; set; } = true;

		public virtual void OnCreate(JObject options) { }
		public virtual void OnJoin(RoomClient client, JObject options) { }
		public virtual void OnLeave(RoomClient client, bool consented) { }
		public virtual void OnMessage(RoomClient client, string type, JToken payload) { }
		public virtual void OnUpdate(float deltaTime) { }
		public virtual void OnDispose() { }

		public void Broadcast(string type, object message = null, RoomClient except = null)
		{
			foreach (var client in clients)
				if (client != except) client.Send(type, message);
		}

		public void Disconnect() => RoomServer.Dispose(this);

		// The game server stand-in, as the room server reads the game's database through it.
		protected static JToken Get(string path)
		{
			using var http = new HttpClient();
			return JToken.Parse(http.GetStringAsync(Domain() + path).GetAwaiter().GetResult());
		}

		protected static JToken Post(string path, JObject body)
		{
			using var http = new HttpClient();
			var answer = http.PostAsync(Domain() + path, new StringContent(body.ToString(), Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
			return JToken.Parse(answer.EnsureSuccessStatusCode().Content.ReadAsStringAsync().GetAwaiter().GetResult());
		}

		// The game server's address, from the game's server settings.
		private static string Domain()
		{
			var settings = Environment.GetEnvironmentVariable("GAME_API_CONFIG") ?? Path.Combine(UnityEngine.Application.streamingAssetsPath, "api_config.json");
			return (string)JObject.Parse(File.ReadAllText(settings))["domain"];
		}
	}

	public class RoomHandler<TState> : RoomHandler where TState : Schema.Schema, new()
	{
		public RoomHandler() { base.State = new TState(); }

		public new TState State => (TState)base.State;
	}

	// One joined client as the room sees it.
	public class RoomClient
	{
		// Sends may come from any thread; the room reads them on the main thread.
		internal readonly ConcurrentQueue<(string, JToken)> inbox = new ConcurrentQueue<(string, JToken)>();
		internal readonly Queue<Action> outbox = new Queue<Action>();
		internal readonly IClientRoom Room;

		public string SessionId { get; }
		// Free for the room logic (the player's entry, the options it joined with, ...).
		public object UserData { get; set; }

		internal RoomClient(IClientRoom room, string sessionId)
		{
			Room = room;
			SessionId = sessionId;
		}

		public void Send(string type, object message = null)
		{
			var token = RoomServer.ToToken(message);
			outbox.Enqueue(() => Room.Deliver(type, token));
		}

		// Closes this client's connection; it hears OnLeave(code) at the next frame.
		public void Leave(int code = 1000)
		{
			outbox.Enqueue(() => Room.Closed(code));
			RoomServer.Disconnect(this, false);
			RoomServer.Closing.Add(this);
		}

		internal void ToServer(string type, object message) => inbox.Enqueue((type, RoomServer.ToToken(message)));

		internal void Flush()
		{
			Run(Room.Opened);
			Run(Room.Frame);
			while (outbox.Count > 0) Run(outbox.Dequeue());
		}

		// A failing client handler is logged and does not stop the others.
		private static void Run(Action action)
		{
			try { action(); }
			catch (Exception e) { UnityEngine.Debug.LogException(e); }
		}
	}
}
