using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using jp.co.galvivio.Application.RoomManagement.Lobby;
using UnityEngine;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Holds one wrapper per kind of room for the whole run and joins them on demand. The wrappers
    /// exist from Awake on, so screens may subscribe to a room's events before it is joined.
    /// The On*Ready actions fire once the room of that kind has been joined.
    /// </summary>
    public class RoomManager : SingletonMonoBehaviour<RoomManager>
    {
        // 0 home, 1 free ride, 2 event, 3 race, 4 training, 5 spectator, 6 share ride
        public static int mode;
        public static bool isStreetView;

        public static Action OnGameRoomReady;
        public static Action OnLobbyRoomReady;
        public static Action OnVoiceRoomReady;
        public static Action OnLiveRoomReady;

        /// <summary>
        /// The room server's address, from the same settings as the REST server.
        /// </summary>
        public static string Endpoint => global::Networking.ApiStreamingAssetsConfig.Get("roomServer");

        public GameRoom GameRoom { get; private set; }
        public LobbyRoom LobbyRoom { get; private set; }
        public VoiceRoom VoiceRoom { get; private set; }
        public WorldRoom WorldRoom { get; private set; }
        public LiveRoom LiveRoom { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            if (Instance != this) return;
            DontDestroyOnLoad(gameObject);
            GameRoom = new GameRoom();
            LobbyRoom = new LobbyRoom();
            VoiceRoom = new VoiceRoom();
            WorldRoom = new WorldRoom();
            LiveRoom = new LiveRoom();
        }

        /// <summary>
        /// Joins the room of the given kind (a Room constant) under roomName; the result is logged
        /// and the kind's ready action fires on success.
        /// </summary>
        public static void QuickConnect(string roomName, Dictionary<string, object> options, string roomType)
        {
            Instance.ConnectAsync(roomName, options, roomType).Forget();
        }

        private async UniTask ConnectAsync(string roomName, Dictionary<string, object> options, string roomType)
        {
            try
            {
                switch (roomType)
                {
                    case Room.GAME_ROOM:
                        await GameRoom.Join(roomName, options);
                        OnGameRoomReady?.Invoke();
                        break;
                    case Room.LOBBY_ROOM:
                        await LobbyRoom.Join(roomName, options);
                        OnLobbyRoomReady?.Invoke();
                        break;
                    case Room.VOICE_ROOM:
                        await VoiceRoom.Join(roomName, options);
                        OnVoiceRoomReady?.Invoke();
                        break;
                    case Room.LIVE_ROOM:
                        await LiveRoom.Join(roomName, options);
                        OnLiveRoomReady?.Invoke();
                        break;
                    case Room.WORLD_ROOM:
                        await WorldRoom.Join(roomName, options);
                        break;
                    default:
                        Debug.LogError("Unknown room type: " + roomType);
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"JOIN {roomType} {roomName} FAILED: {e.Message}");
            }
        }

        /// <summary>
        /// Leaves the game room and the voice room of the ride.
        /// </summary>
        public static void Disconnect()
        {
            if (!Instance) return;
            Instance.GameRoom.Leave().Forget();
            Instance.VoiceRoom.Leave().Forget();
        }

        public static void LeaveLobby()
        {
            if (!Instance) return;
            Instance.LobbyRoom.Leave().Forget();
        }

        public static void LeaveChat()
        {
            if (!Instance) return;
            Instance.LiveRoom.Leave().Forget();
        }

        /// <summary>
        /// Joins the dropped game room again under its session, so the rider keeps its place; the
        /// ready action fires on success.
        /// </summary>
        public static async UniTask ReconnectGameRoomAsync()
        {
            var room = Instance.GameRoom;
            if (!room.IsJoined)
            {
                Debug.LogError("RECONNECT: no game room was joined");
                return;
            }
            try
            {
                await room.Reconnect();
                OnGameRoomReady?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError($"RECONNECT {room.RoomName} FAILED: {e.Message}");
            }
        }
    }
}
