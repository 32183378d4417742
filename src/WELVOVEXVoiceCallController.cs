/*
 * Joins a voice room and manages one outgoing audio peer plus one incoming peer for each remote
 * publisher. Attach wraps the room in a WELVOVEXVoiceCallRoomClient, subscribes to publisher
 * events and asks the factory for the up handler. Publisher events then create or dispose down
 * handlers keyed by publisher id. OnDestroy disposes all of them.
 */
using Colyseus;
using Cysharp.Threading.Tasks;
using Mirabo.VoiceCall;
using System.Collections.Generic;

using System.Threading;
using UnityEngine;
using VoiceRoom.Schemas;

public class WELVOVEXVoiceCallController : MonoBehaviour
{
    /// <summary>
    /// Holds at most one down handler for each publisher id.
    /// </summary>
    private Dictionary<string, DownPeerHandler> _downPeerHandlers = new Dictionary<string, DownPeerHandler>();

    private IPeerHandlerFactory _peerHandlerFactory;
    private UpPeerHandler _upPeerHandler;

    /// <summary>
    /// Set only when the up handler implements IMute.
    /// </summary>
    private IMute _mute;


    private WELVOVEXVoiceCallRoomClient _roomClient;

    public void SetMute(bool isMute)
    {
        // Calls made before Attach, or when the up handler has no mute support, change nothing.
        if (_mute != null)
        {
            _mute.IsMute = isMute;
        }
    }
    private void Awake()
    {
        // The factory must sit on the same GameObject; otherwise this is null and Attach fails
        // when it creates the up handler.
        _peerHandlerFactory = GetComponent<WELVOVEXPeerHandlerFactory>();
    }

    #region Permission , disable when not using permission
    internal void PermissionCallbacks_PermissionDeniedAndDontAskAgain(string permissionName)
    {
        Debug.Log(
            $"{permissionName} PermissionDeniedAndDontAskAgain");
    }

    internal void PermissionCallbacks_PermissionGranted(string permissionName)
    {
        Debug.Log(
            $"{permissionName} PermissionCallbacks_PermissionGranted");
    }

    internal void PermissionCallbacks_PermissionDenied(string permissionName)
    {
        Debug.Log(
            $"{permissionName} PermissionCallbacks_PermissionDenied");
    }
    #endregion


    private async void Start()
    {
        await UniTask.CompletedTask;
    }

    public async UniTask Attach(ColyseusRoom<VoiceRoomState> roomClient, CancellationToken cancellationToken = default)
    {
        // A new GUID string is used as this client's username on each Attach.
        var username = GetRandomId();

        _roomClient = new WELVOVEXVoiceCallRoomClient();

        //attach
        await _roomClient.Attach(roomClient, cancellationToken);

        // The session id is read after the await, once the room client is attached.
        var peerId = _roomClient.SessionId;

        //listen to events
        _roomClient.OnNewPublisher += HandleNewPublisher;
        _roomClient.OnPublisherClosed += HandlePublisherClosed;

        //create up peer handler
        var upPeerSignaler = new UpPeerSignaler(peerId, _roomClient);
        _upPeerHandler = _peerHandlerFactory.CreateUpPeerHandler(peerId, username, upPeerSignaler);

        if (_upPeerHandler is IMute peerMute)
        {
            _mute = peerMute;
        }
    }

    private string GetRandomId()
    {
        return System.Guid.NewGuid().ToString();
    }

    private void HandleNewPublisher(string publisherId, string username)
    {
        // A repeated announcement for the same publisher disposes the old handler before a new one
        // is created, so Add never meets a duplicate key.
        if (_downPeerHandlers.ContainsKey(publisherId))
        {
            _downPeerHandlers[publisherId].Dispose();
            _downPeerHandlers.Remove(publisherId);
        }

        var downPeerSignaler = new DownPeerSignaler(publisherId, _roomClient);
        _downPeerHandlers.Add(publisherId, _peerHandlerFactory.CreateDownPeerHandler(publisherId, username, downPeerSignaler));
    }

    private void HandlePublisherClosed(string publisherId)
    {
        // Unknown ids are ignored.
        if (_downPeerHandlers.ContainsKey(publisherId))
        {
            _downPeerHandlers[publisherId].Dispose();
            _downPeerHandlers.Remove(publisherId);
        }
    }

    private void OnDestroy()
    {
        if (_upPeerHandler != null)
        {
            _upPeerHandler.Dispose();
        }

        // Entries are disposed before the dictionary is cleared.
        foreach (var pair in _downPeerHandlers)
        {
            if (pair.Value != null)
            {
                pair.Value.Dispose();
            }
        }
        _downPeerHandlers.Clear();
    }
}
