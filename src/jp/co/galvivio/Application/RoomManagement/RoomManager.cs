/*
 * Defines the client-side room wrappers for a Colyseus server, the schema classes its state is
 * decoded into, and a JSON parsing helper. VoiceRoom and WorldRoom extend RoomBase with their own
 * state schema and override OnRegisterRoomHandlers to subscribe to the underlying _room's leave
 * and error events. WorldRoom also mirrors the synced player map into a local list and forwards
 * "NOTIFICATION" messages to a public callback. The Schema subclasses are filled by the Colyseus
 * decoder, which matches each field by the index in its Type attribute, so those indexes must
 * agree with the server's definitions. RoomUtils turns JSON text into objects and returns a
 * default value when parsing throws.
 */
using Colyseus;
using Colyseus.Schema;
using IRaffaele.Module;
using LucidSight.Runtime.ColyseusSDK;
using LucidSightTools;
using MasterConverter;
using Microsoft.MixedReality.WebRTC;
using NativeWebSocket;
using Newtonsoft.Json;
using RBLib;
using RBLib.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;

#region SCHEAM
namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Plain serializable record of one room's listing data; the Serializable attribute lets
    /// Unity's serializer handle it as well as Newtonsoft.
    /// </summary>
    [System.Serializable]
    public class RoomData
    {
        /// <summary>
        /// Not set by the six-argument constructor, so it stays 0 unless a deserializer or caller
        /// assigns it.
        /// </summary>
        public int id;
        public string roomId;
        public string processId;
        public int clients;
        public int maxClients;
        public string name;
        public string createdAt;

        /// <summary>
        /// Parameterless constructor so deserializers can create an instance before filling its
        /// fields.
        /// </summary>
        public RoomData() { }

        public RoomData(string roomId, string processId, int clients, int maxClients, string name, string createdAt)
        {
            this.roomId = roomId;
            this.processId = processId;
            this.clients = clients;
            this.maxClients = maxClients;
            this.name = name;
            this.createdAt = createdAt;
        }
    }

    public static class PlayerTypeExentsion
    {
        /// <summary>
        /// Lower-cases the enum member's name, so a member named AbcDef becomes "abcdef".
        /// </summary>
        public static string ToPlayerString(this PlayerType playerType)
        {
            return playerType.ToString().ToLower();
        }
    }


    /// <summary>
    /// Voice-chat room wrapper whose state is the generated VoiceRoomState schema; Dispose leaves
    /// the server room.
    /// </summary>
    public class VoiceRoom :
        RoomBase<global::VoiceRoom.Schemas.VoiceRoomState>,
    IDisposable
    {
        private CancellationTokenSource joinRoomCancellation;


        public Action<ChatMessage> OnReceivedChat;
        public bool IsMute { get; set; }

        public VoiceRoom(string endpoint) : base(endpoint) { }

        /// <summary>
        /// Passes an empty endpoint to the base class.
        /// </summary>
        public VoiceRoom() : base(string.Empty) { }

        protected override void OnRegisterRoomHandlers()
        {
            RegisterRoomEvent();
        }

        /// <summary>
        /// Being async void, the caller cannot await it: control returns at the first await, and
        /// the host check and mute run only after the controller has attached to _room. Every user
        /// whose id differs from the game room's HostId is muted, so only the host starts unmuted;
        /// this needs RoomManager.Instance.GameRoom to be set by then.
        /// </summary>
        public async void Attach(WELVOVEXVoiceCallController voiceCallController)
        {
            await voiceCallController.Attach(_room);
            Debug.LogError($"Attach controller success - sesssion Id: { _room.SessionId} - hostID: { RoomManager.Instance.GameRoom.HostId}");
            if (RoomManager.Instance.GameRoom.HostId != RuntimeData.user.info.userId)
            {
                Debug.LogError("RoomManager.Instance.GameRoom.HostId: " + RoomManager.Instance.GameRoom.HostId.ToString());
                voiceCallController.SetMute(true);
            }
        }

        void RegisterRoomEvent()
        {
            Debug.Log("REGISTER VOICE CHAT ROOM");
            _room.OnLeave += OnLeaveRoom;
            _room.OnError += OnError;
        }

        /// <summary>
        /// Handles the server closing this room; the numeric code is converted to a
        /// WebSocketCloseCode only for the log line.
        /// </summary>
        private void OnLeaveRoom(int code)
        {
            WebSocketCloseCode reason = WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log($"ROOM : ON LEAVE =- Reason: {reason} ({code})");
            if (UnityEngine.Application.isPlaying)
            {
                // The ?. skips disposal when no cancellation source exists, and the isPlaying
                // check skips it outside play mode.
                joinRoomCancellation?.Dispose();
            }
        }

        /// <summary>
        /// Only logs the error; the message text is not used and the room is not left or reset.
        /// </summary>
        private void OnError(int code, string message)
        {
            WebSocketCloseCode reason = WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log($"ROOM : ON ERROR =- Reason: {reason} ({code})");
        }

        /// <summary>
        /// Leave is started but not awaited, so Dispose returns before the leave completes; with no
        /// room nothing happens.
        /// </summary>
        public void Dispose()
        {
            if (_room != null)
            {
                _room.Leave().ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// World-lobby room wrapper that keeps a local list of the players in WorldRoomState and relays
    /// server notifications.
    /// </summary>
    public class WorldRoom : RoomBase<WorldRoomState>
    {
        private CancellationTokenSource joinRoomCancellation;
        public Action<Notification> OnRecivedNotification;
        /// <summary>
        /// Mirrors State.players through the OnAdd and OnRemove handlers below and is emptied when
        /// the room is left.
        /// </summary>
        List<Player> users = new List<Player>();

        public WorldRoom(string endpoint) : base(endpoint) { }
        public WorldRoom() : base(string.Empty) { }

        protected override void OnRegisterRoomHandlers()
        {
            RegisterRoomEvent();
        }

        private void RegisterRoomEvent()
        {
            Debug.Log("REGISTER ROOM EVENT FOR WORLDROOM");
            _room.OnLeave += OnLeaveRoom;
            _room.OnError += OnError;
            // Subscribing here requires _room.State to exist when handlers are registered; players
            // added before this line are not reported to OnAddPlayer.
            _room.State.players.OnAdd += OnAddPlayer;
            _room.State.players.OnRemove += OnRemovePlayer;
            // Messages sent with type "NOTIFICATION" are decoded as Notification and passed on
            // through OnRecivedNotification.
            _room.OnMessage<Notification>("NOTIFICATION", (res) =>
            {
                OnReceiveNotification(res);
            });
        }
        private void OnLeaveRoom(int code)
        {
            WebSocketCloseCode reason = WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log($"ROOM : ON LEAVE =- Reason: {reason} ({code})");
            // Emptied on leave so the list does not keep players from a room this client no longer
            // belongs to.
            users.Clear();
            if (UnityEngine.Application.isPlaying)
            {
                joinRoomCancellation?.Dispose();
            }
        }

        private void OnError(int code, string message)
        {
            WebSocketCloseCode reason = WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log($"ROOM : ON ERROR =- Reason: {reason} ({code})");
        }

        private void OnAddPlayer(string key, Player player)
        {
            // Serializes the whole player to JSON just for logging, on every add.
            LSLog.Log($"OnAddPlayer: {player.name}\n" + JsonConvert.SerializeObject(player));
            users.Add(player);
        }

        private void OnRemovePlayer(string key, Player player)
        {
            LSLog.Log($"OnRemovePlayer: { player.name}\n" + JsonConvert.SerializeObject(player));
            // List.Remove changes nothing and returns false when the player is not in the list, so
            // an unknown removal is harmless.
            users.Remove(player);
        }

        private void OnReceiveNotification(Notification res)
        {
            // The ?. drops the notification when no listener is assigned.
            OnRecivedNotification?.Invoke(res);
        }
    }

    /// <summary>
    /// Synced pair of two strings, a data type and its value, decoded at indexes 0 and 1.
    /// </summary>
    public class Attribute : Schema
    {
        [Colyseus.Schema.Type(0, "string")]
        public string dataType = default(string);

        [Colyseus.Schema.Type(1, "string")]
        public string dataValue = default(string);
    }

    /// <summary>
    /// One chat entry; sender is a nested schema, and the two time fields are decoded as floats.
    /// </summary>
    public class ChatMessage : Schema
    {
        [Colyseus.Schema.Type(0, "ref", typeof(ChatPlayer))]
        public RoomManagement.ChatPlayer sender = new ChatPlayer();

        [Colyseus.Schema.Type(1, "string")]
        public string content = default(string);

        [Colyseus.Schema.Type(2, "number")]
        public float sendTime = default(float);

        [Colyseus.Schema.Type(3, "number")]
        public float expiredTime = default(float);
    }

    /// <summary>
    /// Chat participant as seen in ChatRoomState; numeric ids use the schema "number" type, mapped
    /// here to float.
    /// </summary>
    public class ChatPlayer : Schema
    {
        [Colyseus.Schema.Type(0, "string")]
        public string sessionId = default(string);

        [Colyseus.Schema.Type(1, "number")]
        public float userId = default(float);

        [Colyseus.Schema.Type(2, "string")]
        public string name = default(string);

        [Colyseus.Schema.Type(3, "number")]
        public float iconId = default(float);

        [Colyseus.Schema.Type(4, "string")]
        public string iconUrl = default(string);
    }

    /// <summary>
    /// Chat room state with an ordered message array and a player map keyed by the server's map
    /// keys.
    /// </summary>
    public class ChatRoomState : Schema
    {
        [Colyseus.Schema.Type(0, "number")]
        public float id = default(float);

        [Colyseus.Schema.Type(1, "array", typeof(ArraySchema<ChatMessage>))]
        public ArraySchema<ChatMessage> chatMessages = new ArraySchema<ChatMessage>();

        [Colyseus.Schema.Type(2, "map", typeof(MapSchema<ChatPlayer>))]
        public MapSchema<ChatPlayer> players = new MapSchema<ChatPlayer>();
    }

    /// <summary>
    /// Race room state; the decoder goes by index, so spectators at index 12 may be declared before
    /// indexes 9 to 11 without effect.
    /// </summary>
    public class GameRoomState : Schema
    {
        [Colyseus.Schema.Type(0, "int32")]
        public int id = default(int);

        [Colyseus.Schema.Type(1, "int32")]
        public int hostId = default(int);

        [Colyseus.Schema.Type(2, "string")]
        public string name = default(string);

        [Colyseus.Schema.Type(3, "string")]
        public string mode = default(string);

        [Colyseus.Schema.Type(4, "string")]
        public string startDate = default(string);

        [Colyseus.Schema.Type(5, "boolean")]
        public bool isRacing = default(bool);

        [Colyseus.Schema.Type(6, "map", typeof(MapSchema<Player>))]
        public MapSchema<Player> players = new MapSchema<Player>();

        [Colyseus.Schema.Type(7, "map", typeof(MapSchema<Entity>))]
        public MapSchema<Entity> entities = new MapSchema<Entity>();

        /// <summary>
        /// Uses the same Player schema as players, so ranking entries carry the full player data
        /// including rank.
        /// </summary>
        [Colyseus.Schema.Type(8, "map", typeof(MapSchema<Player>))]
        public MapSchema<Player> ranking = new MapSchema<Player>();

        [Colyseus.Schema.Type(12, "map", typeof(MapSchema<Spectator>))]
        public MapSchema<Spectator> spectators = new MapSchema<Spectator>();

        [Colyseus.Schema.Type(9, "string")]
        public string gameData = default(string);

        [Colyseus.Schema.Type(10, "number")]
        public float serverTime = default(float);

        [Colyseus.Schema.Type(11, "number")]
        public float waitingTime = default(float);

    }

    /// <summary>
    /// Synced racer data at indexes 0 to 23, plus the nested position and rotation schemas.
    /// </summary>
    public class Player : Schema
    {
        [Colyseus.Schema.Type(0, "number")]
        public float userId = default(float);

        [Colyseus.Schema.Type(1, "string")]
        public string state = default(string);

        [Colyseus.Schema.Type(2, "string")]
        public string name = default(string);

        [Colyseus.Schema.Type(3, "string")]
        public string sessionId = default(string);

        [Colyseus.Schema.Type(4, "number")]
        public float speed = default(float);

        [Colyseus.Schema.Type(5, "int32")]
        public int indexRoad = default(int);

        [Colyseus.Schema.Type(6, "number")]
        public float videoTime = default(float);

        [Colyseus.Schema.Type(7, "number")]
        public float distance = default(float);

        [Colyseus.Schema.Type(8, "number")]
        public float power = default(float);

        [Colyseus.Schema.Type(9, "int32")]
        public int rank = default(int);

        [Colyseus.Schema.Type(10, "number")]
        public float calories = default(float);

        [Colyseus.Schema.Type(11, "number")]
        public float time = default(float);

        [Colyseus.Schema.Type(12, "number")]
        public float cadence = default(float);

        [Colyseus.Schema.Type(13, "number")]
        public float heartRate = default(float);

        [Colyseus.Schema.Type(14, "number")]
        public float lacticAcid = default(float);

        [Colyseus.Schema.Type(15, "number")]
        public float powerMax = default(float);

        [Colyseus.Schema.Type(16, "number")]
        public float speedMax = default(float);

        [Colyseus.Schema.Type(17, "number")]
        public float pwr = default(float);

        [Colyseus.Schema.Type(18, "string")]
        public string type = default(string);

        [Colyseus.Schema.Type(19, "number")]
        public float owner = default(float);

        /// <summary>
        /// Nested schemas start as empty instances so position and rotation are non-null before the
        /// first patch arrives.
        /// </summary>
        [Colyseus.Schema.Type(20, "ref", typeof(PlayerPosition))]
        public RoomManagement.PlayerPosition position = new PlayerPosition();

        [Colyseus.Schema.Type(21, "ref", typeof(PlayerRotation))]
        public RoomManagement.PlayerRotation rotation = new PlayerRotation();

        [Colyseus.Schema.Type(22, "number")]
        public float iconId = default(float);

        [Colyseus.Schema.Type(23, "string")]
        public string iconUrl = default(string);
        /// <summary>
        /// selected and isLocalPlayer have no Type attribute, so the decoder never writes them;
        /// they hold client-side flags only.
        /// </summary>
        public bool selected = false;
        public bool isLocalPlayer = false;
    }

    /// <summary>
    /// Three synced float coordinates decoded at indexes 0 to 2.
    /// </summary>
    public class PlayerPosition : Schema
    {
        [Colyseus.Schema.Type(0, "number")]
        public float x = default(float);

        [Colyseus.Schema.Type(1, "number")]
        public float y = default(float);

        [Colyseus.Schema.Type(2, "number")]
        public float z = default(float);
    }

    /// <summary>
    /// Three synced float components decoded at indexes 0 to 2, with the same layout as
    /// PlayerPosition.
    /// </summary>
    public class PlayerRotation : Schema
    {
        [Colyseus.Schema.Type(0, "number")]
        public float x = default(float);

        [Colyseus.Schema.Type(1, "number")]
        public float y = default(float);

        [Colyseus.Schema.Type(2, "number")]
        public float z = default(float);
    }

    /// <summary>
    /// Name and session id of a watcher, stored separately from the players map.
    /// </summary>
    public class Spectator : Schema
    {
        [Colyseus.Schema.Type(0, "string")]
        public string name = default(string);

        [Colyseus.Schema.Type(1, "string")]
        public string sessionId = default(string);
    }

    /// <summary>
    /// Lobby state; id is a string here, unlike the int32 id of GameRoomState.
    /// </summary>
    public class WorldRoomState : Schema
    {
        [Colyseus.Schema.Type(0, "string")]
        public string id = default(string);

        [Colyseus.Schema.Type(1, "string")]
        public string name = default(string);

        [Colyseus.Schema.Type(2, "map", typeof(MapSchema<Player>))]
        public MapSchema<Player> players = new MapSchema<Player>();
    }
    #endregion


    /// <summary>
    /// Static helper for turning JSON message payloads into typed objects.
    /// </summary>
    public class RoomUtils
    {
        /// <summary>
        /// Logs the raw text, then deserializes it with Newtonsoft; for example
        /// {"roomId":"r1","clients":2} as RoomData gives roomId "r1", clients 2 and every other
        /// field at its default.
        /// </summary>
        public static T OnReceivedDataAndParse<T>(string data)
        {
            LSLog.Log("Parse Data: " + data);
            try
            {
                return JsonConvert.DeserializeObject<T>(data);
            }
            catch (Exception err)
            {
                Debug.LogError("Error: " + err.Message);
            }
            // The fallback result: null for reference types and the zero value for value types, so
            // callers must check it.
            return default(T);
        }
    }
}
