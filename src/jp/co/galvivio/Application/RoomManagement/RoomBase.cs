using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Colyseus;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// One Colyseus room of state TState. Join connects to the endpoint given here (or the room
    /// server of RoomManager when it is empty) and then lets the subclass register its handlers.
    /// The wrapper outlives the room: after Leave it can join again.
    /// </summary>
    public abstract class RoomBase<TState>
    {
        private readonly string _endpoint;
        protected ColyseusRoom<TState> _room;

        public string RoomName { get; private set; }
        public Dictionary<string, object> Options { get; private set; }
        public bool IsJoined => _room != null;

        protected RoomBase(string endpoint)
        {
            _endpoint = endpoint;
        }

        public async UniTask Join(string roomName, Dictionary<string, object> options)
        {
            // A second join leaves the room joined before, so one wrapper holds one room.
            await Leave();
            var client = new ColyseusClient(string.IsNullOrEmpty(_endpoint) ? RoomManager.Endpoint : _endpoint);
            _room = await client.Join<TState>(roomName, options ?? new Dictionary<string, object>());
            RoomName = roomName;
            Options = options;
            OnRegisterRoomHandlers();
        }

        /// <summary>
        /// Joins the room again under the session it was dropped from (the server keeps a dropped
        /// rider's place); the handlers are registered on the new connection.
        /// </summary>
        public async UniTask Reconnect()
        {
            var client = new ColyseusClient(string.IsNullOrEmpty(_endpoint) ? RoomManager.Endpoint : _endpoint);
            _room = await client.Reconnect<TState>(_room.Id, _room.SessionId);
            OnRegisterRoomHandlers();
        }

        protected virtual void OnRegisterRoomHandlers()
        {
        }

        public string GetSessionId()
        {
            return _room?.SessionId;
        }

        /// <summary>
        /// Sending before the room is joined, or after it is left, is dropped with a log line.
        /// </summary>
        public void Send(string type, object payload = null)
        {
            SendAsync(type, payload).Forget(e => Debug.LogError($"ROOM : SEND {type} FAILED - {e.Message}"));
        }

        protected async UniTask SendAsync(string type, object payload)
        {
            if (_room == null)
            {
                Debug.LogWarning($"ROOM : SEND {type} WITHOUT ROOM");
                return;
            }
            await _room.Send(type, payload);
        }

        public async UniTask Leave()
        {
            var room = _room;
            _room = null;
            if (room != null)
            {
                await room.Leave();
            }
        }
    }

    /// <summary>
    /// A room whose state the client does not read: only its messages matter (the lobby).
    /// </summary>
    public abstract class RoomBaseDynamic : RoomBase<Colyseus.Schema.Schema>
    {
        protected RoomBaseDynamic(string endpoint) : base(endpoint)
        {
        }
    }
}
