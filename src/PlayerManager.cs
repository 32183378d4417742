using System;
using System.Collections.Generic;
using System.Linq;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;

/// <summary>
/// Keeps the riders of a ride. The map screens put the local rider's choices here before GameScene
/// loads; in GameScene one rider object is made from the prefab for each player of the game room's
/// state, and riders whose player left the state are removed. Lives across scenes.
/// </summary>
public class PlayerManager : SingletonMonoBehaviour<PlayerManager>
{
    [SerializeField]
    private PlayerController playerPrefab;

    public Action<Player> OnPlayerJoinGame;
    public Action OnUpdateNumberPlayer;

    public BikePlayer LocalBiker { get; set; }
    public bool IsShareRideMode => RoomManager.mode == 6;
    public bool IsGhostRacingMode { get; set; }
    public bool IsRacingWithNPC { get; set; }

    public int IndexAvatarLocal { get; set; }
    public int IndexBicycleLocal { get; set; }
    public string BicycleColorLocal { get; set; }
    public int BikerGender { get; set; }

    /// <summary>
    /// Riders made so far in this ride, counting the one being set up; start slots follow it.
    /// </summary>
    public static int CountAllBiker { get; private set; }
    /// <summary>
    /// Taken and advanced by each rider model, so models spread their work over frames.
    /// </summary>
    public int CountIdPlayer { get; set; }

    private readonly Dictionary<string, PlayerController> riders = new Dictionary<string, PlayerController>();
    private GameRoomState roomState;
    private ProcessVideo processVideo;
    private bool isCourseReady;

    protected override void Awake()
    {
        base.Awake();
        if (Instance == this)
            DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The course is laid out and its video set up: riders can be placed from now on.
    /// </summary>
    public void CreateAllPlayer(ProcessVideo processVideo)
    {
        this.processVideo = processVideo;
        isCourseReady = true;
        SyncRiders();
    }

    public void OnStartRacing(GameRoomState state)
    {
        roomState = state;
        isCourseReady = true;
        SyncRiders();
        foreach (var rider in riders.Values)
            rider.CurrentBikePlayer.StartGame();
    }

    public PlayerController GetPlayerController(string sessionId)
    {
        return sessionId != null && riders.TryGetValue(sessionId, out var rider) && rider ? rider : null;
    }

    public string GetNumberPlayer()
    {
        return riders.Values.Count(r => r).ToString();
    }

    /// <summary>
    /// Ends the ride's bookkeeping; the local rider's choices and the mode flags stay.
    /// </summary>
    public void ClearData()
    {
        foreach (var rider in riders.Values.Where(r => r))
            Destroy(rider.gameObject);
        riders.Clear();
        LocalBiker = null;
        roomState = null;
        processVideo = null;
        isCourseReady = false;
        CountAllBiker = 0;
        CountIdPlayer = 0;
    }

    private void Update()
    {
        SyncRiders();
    }

    private void SyncRiders()
    {
        if (!isCourseReady || roomState == null)
            return;

        bool changed = false;
        foreach (var left in riders.Where(r => !r.Value || !roomState.players.ContainsKey(r.Key)).ToList())
        {
            riders.Remove(left.Key);
            if (left.Value)
                left.Value.DestroyPlayer();
            changed = true;
        }

        foreach (var player in roomState.players.Values)
        {
            if (string.IsNullOrEmpty(player.sessionId))
                continue;
            if (riders.TryGetValue(player.sessionId, out var rider))
            {
                // A rejoined room's state (after a drop) holds new player objects: the rider follows its own.
                if (rider.Player != player)
                {
                    player.isLocalPlayer = rider.Player.isLocalPlayer;
                    player.selected = rider.Player.selected;
                    rider.SetPlayer(player);
                    if (player.isLocalPlayer)
                        processVideo?.TakePlayer(player);
                }
                if (!rider.HasEntity() && !player.isLocalPlayer)
                    rider.SetEntity(FindEntity(player.sessionId));
                continue;
            }
            CreateRider(player);
            changed = true;
        }

        if (changed)
            OnUpdateNumberPlayer?.Invoke();
    }

    private void CreateRider(Player player)
    {
        player.isLocalPlayer = player.sessionId == RoomManager.Instance.GameRoom.GetSessionId();
        int indexInList = riders.Count;
        CountAllBiker++;

        // Through the scene's container, so the rider's model gets its injected settings.
        var rider = GameController.Instance.InstantiatePrefab(playerPrefab.gameObject).GetComponent<PlayerController>();
        riders[player.sessionId] = rider;
        rider.SetPlayer(player);
        if (!player.isLocalPlayer)
            rider.SetEntity(FindEntity(player.sessionId));
        else
        {
            LocalBiker = rider.CurrentBikePlayer;
            processVideo?.TakePlayer(player);
        }
        rider.Init(indexInList);
        rider.CurrentBikePlayer.PrepareModel();
        if (player.type == PlayerType.GHOST.ToPlayerString())
            FindObjectOfType<GhostInfoMainScreen>(true)?.LoadData(rider.CurrentBikePlayer);
        OnPlayerJoinGame?.Invoke(player);
    }

    // A rider's entity carries the id "Player_" + its session id (see PlayerController.CreateEntity).
    private Entity FindEntity(string sessionId)
    {
        string id = "Player_" + sessionId;
        return roomState.entities.TryGetValue(id, out var entity) ? entity : roomState.entities.Values.FirstOrDefault(e => e.id == id);
    }
}
