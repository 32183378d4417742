/*
 * Builds the up and down peer handlers for a voice call and keeps the ICE server settings they
 * use. UpdateIceServerConfigs stores the given list in a cache and writes the servers into both
 * serialized PeerConnection components. The Create methods then hand each new handler a PeerConfig
 * built from that cache and the caller's username.
 */
using Microsoft.MixedReality.WebRTC.Unity;
using System.Collections.Generic;
using UnityEngine;

using Mirabo.VoiceCall;

public class WELVOVEXPeerHandlerFactory : MonoBehaviour, IPeerHandlerFactory
{
    [SerializeField]
    private PeerConnection _upPeerConnection;

    [SerializeField]
    private PeerConnection _downPeerConnection;

    /// <summary>
    /// Cache of the last configs passed to UpdateIceServerConfigs; starts empty, so handlers
    /// created before any update get an empty server list.
    /// </summary>
    private List<IceServerConfig> _iceServerConfigs = new List<IceServerConfig>();

    private void Awake()
    {
    }

    public DownPeerHandler CreateDownPeerHandler(string peerId, string username, ISignaler signaler)
    {
        return new UnityWebRTCDownPeerHandler(peerId, signaler, GetPeerConfig(username));
    }

    public UpPeerHandler CreateUpPeerHandler(string peerId, string username, ISignaler signaler)
    {
        return new UnityWebRTCUpPeerHandler(peerId, signaler, GetPeerConfig(username));
    }

    public void UpdateIceServerConfigs(List<IceServerConfig> iceServerConfigs)
    {
        Debug.Log(string.Format("UpdateIceServerConfigs {0}", iceServerConfigs.Count));

        //update cache
        _iceServerConfigs.Clear();
        _iceServerConfigs.AddRange(iceServerConfigs);

        // Both connections are rebuilt from the argument, so the two Inspector references must be
        // assigned.
        ApplyIceServerConfig(_upPeerConnection, iceServerConfigs);
        ApplyIceServerConfig(_downPeerConnection, iceServerConfigs);
    }

    private void ApplyIceServerConfig(PeerConnection peerConnection, List<IceServerConfig> iceServerConfigs)
    {
        // Clearing first replaces the previous servers instead of appending to them.
        peerConnection.IceServers.Clear();
        peerConnection.IceServers.Add(new ConfigurableIceServer()
        {
            Type = IceType.Stun,
            Uri = "stun.l.google.com:19302"
        });

        // Only the first URL of each config is used, with its "turn:" prefix removed.
        foreach (var config in iceServerConfigs)
        {
            //for turn
            var iceServers = new ConfigurableIceServer()
            {
                Type = IceType.Turn,
                Uri = config.urls[0].Replace("turn:", ""),
            };
            peerConnection.IceServers.Add(iceServers);
        }
        // Username and credential come from the first config only, so the list must hold at least
        // one entry.
        peerConnection.IceUsername = iceServerConfigs[0].username;
        peerConnection.IceCredential = iceServerConfigs[0].credential;
    }

    private PeerConfig GetPeerConfig(string username)
    {
        return new PeerConfig()
        {
            username = username,
            iceServers = _iceServerConfigs
        };
    }
}
