// Stand-in for the Mirabo voice-call SDK (WebRTC peers signalled through a Colyseus voice room): peer
// handlers, signalers, the factory interface, mute. No audio and no WebRTC here: an up peer announces itself
// ("publish") and a down peer subscribes through the signaler, which sends on the voice room; mute is kept.
using System;
using System.Collections.Generic;

namespace Mirabo.VoiceCall
{
	public class IceServerConfig
	{
		public string[] urls;
		public string username;
		public string credential;
	}

	public class PeerConfig
	{
		public string username;
		public List<IceServerConfig> iceServers;
	}

	public interface IMute
	{
		bool IsMute { get; set; }
	}

	// The voice room client the signalers talk through (the game's WELVOVEXVoiceCallRoomClient).
	public interface IVoiceCallRoomClient
	{
		string SessionId { get; }
		void SendSignal(string peerId, string type, string data);
	}

	public interface ISignaler
	{
		string PeerId { get; }
		void Send(string type, string data);
	}

	public abstract class PeerSignaler : ISignaler
	{
		private readonly IVoiceCallRoomClient roomClient;

		public string PeerId { get; }

		protected PeerSignaler(string peerId, IVoiceCallRoomClient roomClient)
		{
			PeerId = peerId;
			this.roomClient = roomClient;
		}

		public void Send(string type, string data) => roomClient.SendSignal(PeerId, type, data);
	}

	public class UpPeerSignaler : PeerSignaler
	{
		public UpPeerSignaler(string peerId, IVoiceCallRoomClient roomClient) : base(peerId, roomClient) { }
	}

	public class DownPeerSignaler : PeerSignaler
	{
		public DownPeerSignaler(string peerId, IVoiceCallRoomClient roomClient) : base(peerId, roomClient) { }
	}

	public abstract class PeerHandler : IDisposable
	{
		private readonly string closeSignal;
		private bool disposed;

		public string PeerId { get; }
		protected ISignaler Signaler { get; }

		protected PeerHandler(string peerId, ISignaler signaler, PeerConfig config, string openSignal, string closeSignal)
		{
			PeerId = peerId;
			Signaler = signaler;
			this.closeSignal = closeSignal;
			signaler.Send(openSignal, config?.username);
		}

		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			Signaler.Send(closeSignal, null);
		}
	}

	public abstract class UpPeerHandler : PeerHandler
	{
		protected UpPeerHandler(string peerId, ISignaler signaler, PeerConfig config) : base(peerId, signaler, config, "publish", "unpublish") { }
	}

	public abstract class DownPeerHandler : PeerHandler
	{
		protected DownPeerHandler(string peerId, ISignaler signaler, PeerConfig config) : base(peerId, signaler, config, "subscribe", "unsubscribe") { }
	}

	public class UnityWebRTCUpPeerHandler : UpPeerHandler, IMute
	{
		public bool IsMute { get; set; }

		public UnityWebRTCUpPeerHandler(string peerId, ISignaler signaler, PeerConfig config) : base(peerId, signaler, config) { }
	}

	public class UnityWebRTCDownPeerHandler : DownPeerHandler
	{
		public UnityWebRTCDownPeerHandler(string peerId, ISignaler signaler, PeerConfig config) : base(peerId, signaler, config) { }
	}

	public interface IPeerHandlerFactory
	{
		UpPeerHandler CreateUpPeerHandler(string peerId, string username, ISignaler signaler);
		DownPeerHandler CreateDownPeerHandler(string peerId, string username, ISignaler signaler);
	}
}

namespace Mirabo.VoiceCall.WebGL
{
	// The WebGL build's bridge to the browser's audio; here it only keeps the mute state.
	public class VoiceCallSupportWebGL
	{
		public static VoiceCallSupportWebGL Instance { get; } = new VoiceCallSupportWebGL();

		public bool IsMuted { get; private set; }

		public void MuteSelf(bool mute) => IsMuted = mute;
	}
}

namespace VoiceRoom.Schemas
{
	// The voice room's synced state; the voice SDK signals through messages, so it carries no fields here.
	public class VoiceRoomState : Colyseus.Schema.Schema
	{
	}
}
