// Stand-in for Microsoft MixedReality-WebRTC (Unity integration): the PeerConnection component's ICE
// settings. No connection is made (no STUN/TURN traffic leaves this machine).
using System.Collections.Generic;
using UnityEngine;

namespace Microsoft.MixedReality.WebRTC
{
	internal class NamespaceMarker { }
}

namespace Microsoft.MixedReality.WebRTC.Unity
{
	public enum IceType
	{
		None,
		Stun,
		Turn
	}

	public class ConfigurableIceServer
	{
		public IceType Type;
		public string Uri;
	}

	public class PeerConnection : MonoBehaviour
	{
		public List<ConfigurableIceServer> IceServers = new List<ConfigurableIceServer>();
		public string IceUsername;
		public string IceCredential;
	}
}
