using System;
using LucidSightTools;
using NativeWebSocket;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// The chat beside a live stream: each message the server appends to the state's chat list is
    /// handed to OnReceivedChat; "sendChat" posts one.
    /// </summary>
    public class LiveRoom : RoomBase<ChatRoomState>
    {
        public Action<ChatMessage> OnReceivedChat;

        public LiveRoom(string endpoint) : base(endpoint) { }
        public LiveRoom() : base(string.Empty) { }

        protected override void OnRegisterRoomHandlers()
        {
            _room.OnLeave += code => LSLog.Log($"LIVE ROOM : ON LEAVE =- Reason: {WebSocketHelpers.ParseCloseCodeEnum(code)} ({code})");
            _room.OnError += (code, message) => LSLog.Log($"LIVE ROOM : ON ERROR =- {message} ({code})");
            _room.State.chatMessages.OnAdd += (index, message) => OnReceivedChat?.Invoke(message);
        }
    }
}
