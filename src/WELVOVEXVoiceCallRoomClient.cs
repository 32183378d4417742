/*
 * Wraps a joined voice room: Attach turns its NEW_PUBLISHER and PUBLISHER_CLOSED messages into the
 * two events, and SendSignal posts peer signals through the same room. Until Attach runs,
 * SessionId is null and signals are dropped.
 */
using System;
using System.Threading;
using Colyseus;
using Cysharp.Threading.Tasks;
using Mirabo.VoiceCall;
using VoiceRoom.Schemas;

/// <summary>
/// The voice controller's view of a joined voice room: who publishes audio, and the channel the
/// peer signalers send their signals through.
/// </summary>
public class WELVOVEXVoiceCallRoomClient : IVoiceCallRoomClient
{
    private ColyseusRoom<VoiceRoomState> _room;

    public string SessionId => _room?.SessionId;

    public event Action<string, string> OnNewPublisher;
    public event Action<string> OnPublisherClosed;

    public UniTask Attach(ColyseusRoom<VoiceRoomState> room, CancellationToken cancellationToken)
    {
        // The token is checked only here, before anything is registered.
        cancellationToken.ThrowIfCancellationRequested();
        _room = room;
        // A publisher's arrival passes its id and username; its closing passes only the id.
        _room.OnMessage<PublisherMessage>("NEW_PUBLISHER", m => OnNewPublisher?.Invoke(m.publisherId, m.username));
        _room.OnMessage<PublisherMessage>("PUBLISHER_CLOSED", m => OnPublisherClosed?.Invoke(m.publisherId));
        return UniTask.CompletedTask;
    }

    /// <summary>
    /// The signal type is sent as the room message name, with the target peer and data as its body.
    /// </summary>
    public void SendSignal(string peerId, string type, string data)
    {
        _room?.Send(type, new SignalMessage { peerId = peerId, data = data });
    }

    [Serializable]
    private class PublisherMessage
    {
        public string publisherId;
        public string username;
    }

    [Serializable]
    private class SignalMessage
    {
        public string peerId;
        public string data;
    }
}
