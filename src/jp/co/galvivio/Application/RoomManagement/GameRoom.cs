using System;
using Colyseus.Schema;
using Cysharp.Threading.Tasks;
using LucidSightTools;
using NativeWebSocket;
using UnityEngine;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// The ride's room: riders, their entities and ranking live in the state; race events arrive
    /// as messages and are handed on through the actions below.
    /// </summary>
    public class GameRoom : RoomBase<GameRoomState>
    {
        public Action<GameRoomState> OnStartRacing;
        public Action<string, string> OnRankingChange;
        public Action<ResultGame> OnPublisherFinishGame;
        public Action<Likechat> onChatReceived;
        public Action<CutIn> onCutInReceived;
        public Action<string> OnPublisherUseItem;
        public Action<float> OnWaitingTime;
        public Action<MessageData> onMessageReceived;
        public Action<string> onPlayerLiked;
        public Action<string> OnPublisherRemovePlayer;
        public event Action<ChallengeDto> ChallengeStartEventReceived;
        public event Action<ChallengeDto> ChallengeFinishEventReceived;

        public GameRoom(string endpoint) : base(endpoint) { }
        public GameRoom() : base(string.Empty) { }

        public int HostId => _room != null ? _room.State.hostId : 0;

        protected override void OnRegisterRoomHandlers()
        {
            // The scene's DisconnectScreen shows while the room is dropped (any close but a consented
            // leave) and hides once it is joined again.
            ShowDisconnectScreen(false);
            _room.OnLeave += code =>
            {
                LSLog.Log($"GAME ROOM : ON LEAVE =- Reason: {WebSocketHelpers.ParseCloseCodeEnum(code)} ({code})");
                if (code != (int)WebSocketCloseCode.Normal) ShowDisconnectScreen(true);
            };
            _room.OnError += (code, message) => LSLog.Log($"GAME ROOM : ON ERROR =- {message} ({code})");
            _room.OnMessage<object>(RoomConfig.SyncMessage.START.ToString(), _ => OnStartRacing?.Invoke(_room.State));
            _room.OnMessage<RankingMessage>("RANKING", res => OnRankingChange?.Invoke(res.rank, res.sessionId));
            _room.OnMessage<ResultGame>("FINISH_GAME", res => OnPublisherFinishGame?.Invoke(res));
            _room.OnMessage<Likechat>("CHAT", res => onChatReceived?.Invoke(res));
            _room.OnMessage<CutIn>("CUT_IN", res => onCutInReceived?.Invoke(res));
            _room.OnMessage<string>("item", res => OnPublisherUseItem?.Invoke(res));
            _room.OnMessage<float>("WAITING_TIME", res => OnWaitingTime?.Invoke(res));
            _room.OnMessage<MessageData>("MESSAGE", res => onMessageReceived?.Invoke(res));
            _room.OnMessage<string>("LIKE_PLAYER", res => onPlayerLiked?.Invoke(res));
            _room.OnMessage<string>("REMOVE_PLAYER", res => OnPublisherRemovePlayer?.Invoke(res));
            _room.OnMessage<ChallengeDto>("CHALLENGE_START", res => ChallengeStartEventReceived?.Invoke(res));
            _room.OnMessage<ChallengeDto>("CHALLENGE_FINISH", res => ChallengeFinishEventReceived?.Invoke(res));
        }

        private static void ShowDisconnectScreen(bool show)
        {
            var screen = UnityEngine.Object.FindObjectOfType<DisconnectScreen>(true);
            if (screen) screen.gameObject.SetActive(show);
        }

        /// <summary>
        /// The course points the server laid out, sent as JSON in the state's gameData; empty when
        /// the server sent none.
        /// </summary>
        public Geometry[] GetMapPoints()
        {
            if (_room == null || string.IsNullOrEmpty(_room.State.gameData)) return new Geometry[0];
            return RoomUtils.OnReceivedDataAndParse<Geometry[]>(_room.State.gameData) ?? new Geometry[0];
        }

        /// <summary>
        /// Sends and reports the outcome: onSuccess once the message is out, onFail with the reason
        /// otherwise.
        /// </summary>
        public void Send(string type, object payload, Action onSuccess, Action<string> onFail)
        {
            UniTask.Create(async () =>
            {
                try
                {
                    if (!IsJoined) throw new InvalidOperationException("no game room");
                    await SendAsync(type, payload);
                    onSuccess?.Invoke();
                }
                catch (Exception e)
                {
                    onFail?.Invoke(e.Message);
                }
            }).Forget();
        }

        [Serializable]
        private class RankingMessage
        {
            public string rank;
            public string sessionId;
        }
    }
}
