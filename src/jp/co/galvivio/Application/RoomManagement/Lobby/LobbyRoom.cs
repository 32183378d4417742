/*
 * Wraps a Colyseus lobby room: when the base class asks for handlers, it subscribes to the
 * server's lobby messages by name and turns each into a public C# callback for other code. Join
 * and leave pass a single LobbyPlayer, while the player list, ready and unready messages all carry
 * the whole player dictionary and share one callback. LobbyPlayer and CountTime are the payload
 * shapes those messages are read into.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Colyseus;
using RBLib.ExtensionMethods;
using Galvivio.AppManager;

namespace jp.co.galvivio.Application.RoomManagement.Lobby
{
    public class LobbyRoom : RoomBaseDynamic
    {
        /// <summary>
        /// Receives the server's integer countDown, passed on as a float.
        /// </summary>
        public Action<float> OnLobbyCountDown;
        public Action<LobbyPlayer> OnPlayerJoinSR;
        public Action<LobbyPlayer> OnPlayerLeaveSR;
        /// <summary>
        /// Raised for GET_PLAYERS, READY and UNDO_READY alike, so a subscriber gets the full player
        /// map each time and cannot tell which of the three messages caused the call.
        /// </summary>
        public Action<Dictionary<string, LobbyPlayer>> OnUpdatePlayerState;
        public Action OnCancelCourse;

        protected override void OnRegisterRoomHandlers()
        {
            RegisterRoomEvent();
        }

        private void RegisterRoomEvent()
        {
            /*          START ROOM LOBBY LISTENER          */
            _room.OnMessage<LobbyPlayer>("PLAYER_JOIN", (res) =>
            {
                OnPlayerJoin(res);
            });

            _room.OnMessage<LobbyPlayer>("PLAYER_LEAVE", (res) =>
            {
                OnPlayerLeave(res);
            });

            _room.OnMessage<CountTime>("COUNT_DOWN", (res) =>
            {
                OnCountDown(res);
            });

            _room.OnMessage<Dictionary<string, LobbyPlayer>>("GET_PLAYERS", (res) =>
            {
                OnGetPlayers(res);
            });

            _room.OnMessage<Dictionary<string, LobbyPlayer>>("READY", (res) =>
            {
                OnGetReady(res);
            });

            _room.OnMessage<Dictionary<string, LobbyPlayer>>("UNDO_READY", (res) =>
            {
                OnGetUnReady(res);
            });

            // The payload is read as a plain object and ignored; only the arrival of GAME_CANCEL
            // matters.
            _room.OnMessage<object>("GAME_CANCEL", (res) =>
            {
                OnCancelCourse?.Invoke();
            });
            /*          END ROOM LOBBY LISTENER          */
            _room.OnMessage<object>("MESSAGE", (res) =>
            {
            });


        }

        private void OnPlayerJoin(LobbyPlayer res)
        {
            Debug.LogError($"JOIN: {res.userId}");
            OnPlayerJoinSR?.Invoke(res);
        }

        private void OnPlayerLeave(LobbyPlayer res)
        {
            Debug.LogError($"LEAVE: {res.userId}");
            OnPlayerLeaveSR?.Invoke(res);
        }

        private void OnCountDown(CountTime res)
        {
            // The int converts to float implicitly, so a count of 10 arrives as 10f.
            OnLobbyCountDown?.Invoke(res.countDown);
        }

        private void OnGetPlayers(Dictionary<string, LobbyPlayer> res)
        {
            Debug.LogError("GET PLAYERS: " + res.ToString());
            OnUpdatePlayerState?.Invoke(res);
        }

        private void OnGetReady(Dictionary<string, LobbyPlayer> res)
        {
            Debug.LogError("GET READY PLAYERS: " + res.ToString());
            OnUpdatePlayerState?.Invoke(res);
        }

        private void OnGetUnReady(Dictionary<string, LobbyPlayer> res)
        {
            Debug.LogError("GET UNREADY PLAYERS: " + res.ToString());
            OnUpdatePlayerState?.Invoke(res);
        }

        /// <summary>
        /// endpoint goes straight to the base room class; the parameterless constructor passes an
        /// empty string instead.
        /// </summary>
        public LobbyRoom(string endpoint) : base(endpoint)
        {
        }
        public LobbyRoom() : base(string.Empty)
        {
        }
    }

    /// <summary>
    /// Payload of PLAYER_JOIN and PLAYER_LEAVE, and the value type of the player dictionaries;
    /// Serializable so incoming messages can fill its public fields.
    /// </summary>
    [Serializable]
    public class LobbyPlayer
    {
        public bool isReady;
        public string sessionId;
        public int userId;
    }

    /// <summary>
    /// Payload of COUNT_DOWN; countDown is an int here although OnLobbyCountDown hands it on as a
    /// float.
    /// </summary>
    [Serializable]
    public class CountTime
    {
        public int countDown;
    }
}
