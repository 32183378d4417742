/*
 * Moves one rider along the course. It keeps the rider's segment within an ordered list of path
 * points, eases its transform toward positions taken from the network player state, and turns it
 * toward the points ahead. Setup runs through PlayerSetting or PlayerOtherSetting. Both call
 * Prepare, which places the rider on the first segment and claims a start slot, and then
 * SetDataInit, which builds its info panel and map markers. Update does nothing until Prepare has
 * set isPrepare and the controller reports running. UpdatePlayerState stores the target position
 * and advances the segment through SetNextRoad, which ends the race after the last point, while
 * each Move checks lane neighbours to change lanes or fade a rider being overtaken.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using jp.co.galvivio.Application.RoomManagement;
/// <summary>
/// Awake reads ModelPlayerComponent, PositionPlayerOnMapComponent, PlayerController and
/// PlayerWindComponent from the same GameObject with GetComponent.
/// </summary>
public class BikePlayer : MonoBehaviour
{
    #region Property
    /// <summary>
    /// プレイヤーを判定
    /// </summary>
    public bool IsLocal => controller.IsLocalPlayer();
    /// <summary>
    /// プレイヤーは走行中かどうかを判定
    /// </summary>
    public bool IsRunning => controller.IsRunning();
    /// <summary>
    /// Distance along the course, copied from player.distance in UpdatePlayerState; CheckShowModel
    /// compares it with the local rider's value to decide visibility.
    /// </summary>
    public float CurrentLength { get; set; }
    public bool IsFinishRoad => controller.IsFinish();
    /// <summary>
    /// アバター打ち出し
    /// </summary>
    public int IndexAvatar
    {
        // Ids below 1 are reported as 1, so the initial -1 or an unset local value still gives a
        // usable id; for example IndexAvatarLocal 0 returns 1 and 7 returns 7. The setter stores
        // the raw value, so for the local rider it does not change what the getter returns.
        get
        {
            if (IsLocal)
            {
                if (SingletonMonoBehaviour<PlayerManager>.Instance.IndexAvatarLocal < 1) return 1;
                return SingletonMonoBehaviour<PlayerManager>.Instance.IndexAvatarLocal;
            }
            if (indexAvatar < 1) return 1;
            return indexAvatar;
        }
        set
        {
            indexAvatar = value;
        }
    }
    /// <summary>
    /// 自転車打ち出す
    /// </summary>
    public int IndexBicycle
    {
        // Same clamping as IndexAvatar: the local rider reads PlayerManager's value, others read
        // indexBicycle, and anything below 1 becomes 1.
        get
        {
            if (IsLocal)
            {
                if (SingletonMonoBehaviour<PlayerManager>.Instance.IndexBicycleLocal < 1) return 1;
                return SingletonMonoBehaviour<PlayerManager>.Instance.IndexBicycleLocal;
            }
            else
            {
                if (indexBicycle < 1) return 1;
                return indexBicycle;
            }
        }
        set
        {
            indexBicycle = value;
        }
    }
    /// <summary>
    /// 自転車の色を打ち出す
    /// </summary>
    public string BicycleColor
    {
        // No default is applied here, unlike the index getters: the local rider gets
        // PlayerManager's colour as it is, others get whatever SetIndexAvatar last stored.
        get
        {
            if (IsLocal) return SingletonMonoBehaviour<PlayerManager>.Instance.BicycleColorLocal;
            return bicycleColor;
        }
        set
        {
            bicycleColor = value;
        }
    }
    /// <summary>
    /// 性別を打ち出す
    /// </summary>
    public int BikerGender
    {
        // For the local rider the value always comes from PlayerManager, so the setter,
        // SetIndexAvatar and SetBikerGender only change what other riders report.
        get
        {
            if (IsLocal) return SingletonMonoBehaviour<PlayerManager>.Instance.BikerGender;
            return playerGender;
        }
        set
        {
            playerGender = value;
        }
    }
    /// <summary>
    /// Index of the path point where the current segment starts; Prepare and SetNextRoad keep
    /// nextIndexRoad as the index after it.
    /// </summary>
    public int IndexRoad { get; set; }
    /// <summary>
    /// False when there is no model component; otherwise it mirrors the model's
    /// AngleTooBigAndInConer flag, which CheckShowModel reads on the local rider to hide nearby
    /// riders.
    /// </summary>
    public bool shouldHideModel
    {
        get
        {
            if (!modelPlayer) return false;
            return modelPlayer.AngleTooBigAndInConer;
        }
    }
    public Color32 MyColor => info.MyColor;
    public CourseDataEncoder DataCourse => dataCourse;
    #endregion
    #region Declaration
    bool isLaneLeft = default;
    //===================
    public float Speed;
    public float videoTime;
    /// <summary>
    /// Start row and lane that Prepare always gives the local rider, whatever the biker count.
    /// </summary>
    public const int LOCAL_ROAD_INDEX_DEFAULT = 0;
    public const int LOCAL_LANE_INDEX_DEFAULT = 0;
    public int finishTime;
    public bool isFinish;
    private GameObject rootPointObj, nextPointObj;
    private List<Transform> pathPoints;
    private Vector3 currentVelocity = Vector3.zero;
    /// <summary>
    /// Rough time in seconds for SmoothDamp in Move to reach targetPosition; currentVelocity
    /// carries the damping state from frame to frame.
    /// </summary>
    private float smoothTime = 2;
    private bool isLean;
    private bool isPrepare;
    private int playerGender;
    private int indexInList;
    private int nextIndexRoad;
    /// <summary>
    /// Current lane, set in Prepare and then stepped up or down by TrackingLane as riders ahead
    /// block or clear.
    /// </summary>
    [SerializeField] private int indexLane;
    /// <summary>
    /// Row in the starting grid; with three lanes, grid slot i maps to row i / 3 and lane i % 3.
    /// </summary>
    private int indexRoadStart;
    private int indexAvatar = -1;
    private int indexBicycle = -1;
    private string bicycleColor = "string";
    private float angleLean;
    /// <summary>
    /// Raised by FinishGame; Start subscribes GameController.SavePlayerItems to it.
    /// </summary>
    public UnityEvent playerFinish = new UnityEvent();
    //===================
    MinimapPlayers MapComponent;
    MapFollowLocalPlayer Map;
    PositionPlayerOnMapComponent posComponent;
    internal ModelPlayerComponent modelPlayer;
    public InfomationComponent info;
    CourseDataEncoder dataCourse;
    public PlayerController controller;
    PlayerWindComponent playerWindComponent;
    /// <summary>
    /// Assigned to the child Animator in SetBikerGender after a gender change.
    /// </summary>
    [SerializeField] RuntimeAnimatorController animator;
    /// <summary>
    /// Vị trí Target
    /// </summary>
    private Vector3 targetPosition;
    /// <summary>
    /// Also the largest gap at which TrackingLane reacts to a rider ahead, and the gap at which
    /// TrakingOvertakingInLane ends an overtake.
    /// </summary>
    public float OVERTAKING_DISTANCE = 4.0f; // 追い越し判定に使用する距離
    /// <summary>
    /// Used by IsNearObstacle: a rider in the lane below within this distance stops a move back
    /// down.
    /// </summary>
    public float OBSTACLE_DISTANCE = 1.0f; // 障害物判定に使用する距離
    /// <summary>
    /// Set by OverTakingInLane and cleared by TrakingOvertakingInLane once the gap reaches
    /// OVERTAKING_DISTANCE; while it is set, TrackingLane won't move back a lane and other riders
    /// won't pick this one as an overtaking target.
    /// </summary>
    public bool _isOvertakingInLane = false;
    /// <summary>
    /// State for TurnDir: turned marks a lean that has started, isLeftTurn gives its side, and
    /// TurnDir returns at once while isTurning is true.
    /// </summary>
    public bool isTurning;
    private bool isLeftTurn;
    private bool turned;
    private BikePlayer _overtakingTargetPlayer = null;
    #endregion
    #region Monobehaviours
    /// <summary>
    /// Reads the sibling components and the course path; pathPoints refers to the course's paths
    /// list, which Prepare, Move and PlayerRotate index into. It subscribes ShowLike to the room's
    /// like event, and OnDestroy removes it again.
    /// </summary>
    private void Awake()
    {
        dataCourse = CourseDataEncoder.Instance;
        modelPlayer = GetComponent<ModelPlayerComponent>();
        posComponent = GetComponent<PositionPlayerOnMapComponent>();
        controller = GetComponent<PlayerController>();
        playerWindComponent = GetComponent<PlayerWindComponent>();
        pathPoints = dataCourse.paths;
        //====
        MapComponent = FindObjectOfType<MinimapPlayers>();
        Map = FindObjectOfType<MapFollowLocalPlayer>();
        RoomManager.Instance.GameRoom.onPlayerLiked += ShowLike;
        // Both ids start from a random character id; SetIndexAvatar or the ghost branches of
        // PlayerOtherSetting replace them later.
        indexAvatar = AssetModels.Instance.RandomCharacterId();
        IndexBicycle = AssetModels.Instance.RandomCharacterId();
        //====
    }
    private void Start()
    {
        // The wind effect starts off; EnableEffect switches it later.
        playerWindComponent.EnableEffect(false);
        playerFinish.AddListener(GameController.Instance.SavePlayerItems);
        isFinish = false;
    }
    /// <summary>
    /// Once the controller reports the course finished, only visibility is refreshed and movement
    /// stops. Otherwise movement waits for Prepare (isPrepare), for the controller's running state
    /// and for a non-empty path.
    /// </summary>
    private void Update()
    {
        //localのplayerのみ
        if (IsFinishRoad)
        {
            CheckShowModel();
            controller.IsSelected();
            return;
        }
        if (!isPrepare) return;
        if (!IsRunning) return;

        if (pathPoints == null || pathPoints.Count == 0) return;
        // Order matters: Move updates the position and lane state first, then PlayerRotate aims
        // from the new position and CheckShowModel compares lengths.
        Move();
        PlayerRotate();
        CheckShowModel();
    }
    #endregion
    #region Functions
    //Action
    public void StartGame()
    {
        modelPlayer?.Run();
    }
    public void PrepareModel()
    {
        modelPlayer?.StartGame();
    }
    /// <summary>
    /// In mode 4 ghost racing, remote riders stop their model but don't raise playerFinish, so
    /// there SavePlayerItems runs only for the local rider.
    /// </summary>
    public void FinishGame()
    {
        if (modelPlayer) modelPlayer.StopGame();
        if (IsLocal) SoundManager.Instance.StopBicycleRunMusic();
        if (RoomManager.mode == 4 && SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode && !IsLocal) return;
        playerFinish.Invoke();
        
    }
    /// <summary>
    /// Only for the selected rider. The start gate shows while on the first segment and the finish
    /// gate once the next point is the last one or beyond; with 10 points the finish gate appears
    /// when nextIndexRoad reaches 9.
    /// </summary>
    private void ShowGate()
    {
        if (!controller.IsSelected()) return;
        SingletonMonoBehaviour<CourseDataEncoder>.Instance.startGate.SetActive(IndexRoad == 0);
        SingletonMonoBehaviour<CourseDataEncoder>.Instance.finishGate.SetActive(nextIndexRoad >= pathPoints.Count - 1);
    }
    /// <summary>
    /// The angle is the target minus the current rotation, moved into 0 to 359; current 350 and
    /// target 10 give -340 + 360 = 20. Within 15 degrees of straight, a turn already started is
    /// ended by setting the lean to 0 or 359.9 by side. Otherwise a new turn starts only if none
    /// has started, leaning left above 180 and right otherwise.
    /// </summary>
    void TurnDir(int CurrentRotation, int TargetRotation)
    {
        var angle = TargetRotation - CurrentRotation;
        if (angle < 0) angle += 360;
        if (isTurning) return;

        if ((345 < angle && angle < 360) || (0 <= angle && angle < 15))
        {
            if (!turned) return;
            modelPlayer?.SetLeanAngle(isLeftTurn ? 359.9f : 0);
            isTurning = true;
            turned = false;
            return;
        }
        if (turned) return;

        if (angle > 180)
        {
            isTurning = true;
            isLeftTurn = true;
            turned = true;
            modelPlayer?.UpdateLeanAngle(isLeftTurn, angle);
        }
        else
        {
            isTurning = true;
            isLeftTurn = false;
            turned = true;
            modelPlayer?.UpdateLeanAngle(isLeftTurn, angle);
        }
    }

    /// <summary>
    /// LookRotation uses the position minus the point ahead, so the transform's forward axis points
    /// away from the path, as in Prepare. On segments longer than 80 units the rider faces along
    /// the segment until it is within 15 units of the next point, then aims at the point after; on
    /// shorter segments it always aims at the point after next. The guards stop at the last point
    /// and keep nextIndexRoad + 1 inside the list, and Slerp with Time.deltaTime turns only part of
    /// the way each frame.
    /// </summary>
    void PlayerRotate()
    {
        float distance = Vector3.Distance(transform.position, nextPointObj.transform.position);
        if (pathPoints[IndexRoad].transform.position == pathPoints[pathPoints.Count - 1].transform.position) return;
        Quaternion turnRotataion;
        if (Vector3.Distance(pathPoints[nextIndexRoad - 1].gameObject.transform.position, pathPoints[nextIndexRoad].gameObject.transform.position) > 80)
        {
            if (distance < 15 && nextIndexRoad < pathPoints.Count - 1)
            {
                turnRotataion = Quaternion.LookRotation((transform.position - pathPoints[nextIndexRoad + 1].gameObject.transform.position).normalized, Vector3.up);
            }
            else
            {
                if ((rootPointObj.transform.position - nextPointObj.transform.position) == Vector3.zero) return;
                turnRotataion = Quaternion.LookRotation((rootPointObj.transform.position - nextPointObj.transform.position).normalized, Vector3.up);
            }
        }
        else
        {
            if ((rootPointObj.transform.position - nextPointObj.transform.position) == Vector3.zero) return;
            if (IndexRoad >= pathPoints.Count - 2) return;
            turnRotataion = Quaternion.LookRotation((transform.position - pathPoints[nextIndexRoad + 1].gameObject.transform.position).normalized, Vector3.up);
        }
        transform.rotation = Quaternion.Slerp(transform.rotation, turnRotataion, Time.deltaTime);
    }
    /// <summary>
    /// Runs only for riders other than the selected one, and only when a local biker exists. A
    /// rider is shown while its CurrentLength is within 15 of the local rider's and the local model
    /// isn't flagged to hide; lengths 120 and 132 differ by 12, so it shows.
    /// </summary>
    private void CheckShowModel()
    {
        if (!SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker) return;
        if (controller.IsSelected()) return;
        bool isShow = true;
        int distance = Mathf.Abs(IndexRoad - SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.IndexRoad);
        var temp = Mathf.Abs(CurrentLength - SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.CurrentLength);
        isShow = temp < 15 && !SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.shouldHideModel;
        ShowModel(isShow);
    }

    /// <summary>
    /// Handler for the room-wide like event; every BikePlayer subscribes, but only the local one
    /// reacts.
    /// </summary>
    public void ShowLike(string res)
    {
        if (!IsLocal) return;
        info.PlayerLiked();
    }

    /// <summary>
    /// info is null-checked, modelPlayer is not, so this needs the model component.
    /// </summary>
    public void ShowModel(bool isShow)
    {
        info?.CanShow(isShow);
        modelPlayer.ShowModel(isShow);
    }
    /// <summary>
    /// Prepare places the rider in every mode, but the rest runs only in modes 4, 1 and Spectator.
    /// A ghost of the current user takes its ids from the stored ghost info, other ghosts in pro
    /// racing use id 10, and ghosts, NPCs or anyone in Spectator load a model; other riders keep
    /// their current model.
    /// </summary>
    public void PlayerOtherSetting(int indexInList)
    {
        this.indexInList = indexInList;
        Prepare();
        if (RoomManager.mode == 4 || RoomManager.mode == 1 || RoomManager.mode == (int)CourseMode.Spectator)
        {
            if (modelPlayer)
            {
                if (controller.Player.type == PlayerType.GHOST.ToPlayerString())
                {
                    if (controller.Player.userId == RuntimeData.user.info.userId)
                    {
                        // Ghost ids are stored starting at 1, the same as the getters, so the
                        // value is used as stored.
                        indexAvatar = RuntimeData.GhostInfo.avatarId;
                        indexBicycle = RuntimeData.GhostInfo.bicycleId;
                    }
                    else if (RuntimeData.isProRacing)
                    {
                        indexAvatar = 10;
                        IndexBicycle = 10;
                    }
                    modelPlayer.LoadModel(IndexAvatar, IndexBicycle, BicycleColor, true, 0, true);
                }
                else if (controller.Player.type == PlayerType.NPC.ToPlayerString() || RoomManager.mode == (int)CourseMode.Spectator)
                {
                    modelPlayer.LoadModel(IndexAvatar, IndexBicycle, BicycleColor, true, 0, true);
                }
            }


            if (SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode) SetDataInit(indexInList, "", IsLocal);
            else
            {
                // Outside ghost racing, a ghost owned by someone else gets no info panel or map
                // marker unless in Spectator mode.
                if (controller.Player.type == PlayerType.GHOST.ToPlayerString() && controller.Player.owner != RuntimeData.user.info.userId && RoomManager.mode != (int)CourseMode.Spectator)
                {
                    return;
                }
                else SetDataInit(indexInList, "", IsLocal);
            }
        }

    }
    /// <summary>
    /// Setup without mode checks: place the rider, load the model with the current ids and colour,
    /// then build the info panel and markers.
    /// </summary>
    public void PlayerSetting(int indexInList)
    {
        this.indexInList = indexInList;
        Prepare();
        if (modelPlayer)
        {
            modelPlayer.LoadModel(IndexAvatar, IndexBicycle, BicycleColor, true, 0, true);
        }
        SetDataInit(indexInList, "", IsLocal);
    }
    public void UpdatePlayerGender()
    {
        if (modelPlayer)
        {
            // Always passes false, whatever gender is stored.
            modelPlayer.UpdateGender(false);
        }
    }
    /// <summary>
    /// The first segment is set only when there are at least two path points. The rider faces away
    /// from point 1, or along the last segment if the controller already reports the course
    /// finished.
    /// </summary>
    private void Prepare()
    {
        if (pathPoints != null && pathPoints.Count > 1)
        {
            IndexRoad = 0;
            nextIndexRoad = IndexRoad + 1;
            rootPointObj = pathPoints[IndexRoad].gameObject;
            nextPointObj = pathPoints[nextIndexRoad].gameObject;
            Quaternion LookDirection = Quaternion.LookRotation(((transform.position - pathPoints[1].position).normalized), Vector3.up);
            if (IsFinishRoad)
            {
                LookDirection = Quaternion.LookRotation(((pathPoints[pathPoints.Count - 2].position - pathPoints[pathPoints.Count - 1].position).normalized), Vector3.up);
            }
            transform.rotation = LookDirection;
        }
        // Grid slots are numbered row by row over three lanes, so a count of 7 gives lane 1, row
        // 2. For remote riders the first free ArrayRoadLane slot after slot 0 replaces this guess;
        // a free slot 0 only logs and keeps searching, and its 0/0 values stay if no later slot is
        // free. With no free slot at all, the count-based values stand.
        int num_lane = 3;
        indexLane = PlayerManager.CountAllBiker % num_lane;
        indexRoadStart = PlayerManager.CountAllBiker / num_lane;
        if (IsLocal)
        {
            indexRoadStart = LOCAL_ROAD_INDEX_DEFAULT;
            indexLane = LOCAL_LANE_INDEX_DEFAULT;

        }
        else{
            for (int i = 0; i < GameController.Instance.ArrayRoadLane.Length; i++)
            {
                if (!GameController.Instance.ArrayRoadLane[i])
                {
                    indexLane = i % num_lane;
                    indexRoadStart = i / num_lane;   
                    if(indexLane == 0 && indexRoadStart == 0)
                    {
                        Debug.LogError("Check 2");
                    }
                    else{
                        break;
                    }
                }
            }
        }
        
        // Marks the chosen slot as taken so the next rider's Prepare picks another.
        GameController.Instance.SetRoadLane(indexRoadStart, indexLane, true);

        ChangeRoadLane(indexRoadStart, indexLane, isLaneLeft);
        isPrepare = true;
    }
    /// <summary>
    /// Moves the model and adds this rider once to the ListPlayerPanel list for its lane, matched
    /// by session id so repeated calls add no duplicates. A lane index with no case only moves the
    /// model.
    /// </summary>
    private void ChangeRoadLane(int indexRoad, int indexLane, bool isLaneLeft)
    {
        if (modelPlayer)
        {
            modelPlayer.ChangeRoadLane(indexRoad, indexLane, isLaneLeft);
        }
        switch (indexLane)
        {
            case (int)PlayerController.BikeLane.Lane0:
                if (SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane0.Any(x => x.controller.Player.sessionId == controller.Player.sessionId) == false)
                {
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane0.Add(this);
                }
                break;
            case (int)PlayerController.BikeLane.Lane1:
                if (SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane1.Any(x => x.controller.Player.sessionId == controller.Player.sessionId) == false)
                {
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane1.Add(this);
                }
                break;
            case (int)PlayerController.BikeLane.Lane2:
                if (SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane2.Any(x => x.controller.Player.sessionId == controller.Player.sessionId) == false)
                {
                    SingletonMonoBehaviour<ListPlayerPanel>.Instance.lane2.Add(this);
                }
                break;
        }
    }
    public void MoveToLane(int indexLane)
    {
        if (modelPlayer)
        {
            modelPlayer.MoveToLane(indexLane);
        }
    }
    /// <summary>
    /// Keeps the first target while an overtake is active; later calls are ignored until it ends.
    /// </summary>
    public void OverTakingInLane(BikePlayer targetPlayer)
    {
        if (_isOvertakingInLane == false)
        {
            _isOvertakingInLane = true;
            _overtakingTargetPlayer = targetPlayer;
        }
    }
    /// <summary>
    /// A rider's position along the course is its distance minus the model's z offset. The first
    /// rider in this lane that isn't changing lanes and is ahead by no more than
    /// OVERTAKING_DISTANCE triggers a reaction: from lane 0 or 1 a move up one lane, otherwise an
    /// in-lane overtake of a non-local rider. With this rider at 100, a rider at 103 is 3 ahead,
    /// which is within 4, so it reacts; a rider at 105 does not.
    /// </summary>
    private void TrackingLane()
    {
        var playerForLaneChange = SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(indexLane).FirstOrDefault
                                  (x =>
                                  !x.modelPlayer.IsMoveToLane &&
                                  x.controller.Player.sessionId != controller.Player.sessionId &&
                                  x.controller.Player.distance - x.modelPlayer.offset.z > controller.Player.distance - modelPlayer.offset.z &&
                                  x.controller.Player.distance - x.modelPlayer.offset.z - (controller.Player.distance - modelPlayer.offset.z) <= OVERTAKING_DISTANCE);
        if (playerForLaneChange != null && !modelPlayer.IsMoveToLane)
        {
            if (indexLane == (int)PlayerController.BikeLane.Lane0 || indexLane == (int)PlayerController.BikeLane.Lane1)
            {
                Debug.LogError($"{controller.GetPlayerName()} change lane {indexLane + 1} because {playerForLaneChange.controller.GetPlayerName()} ahead");
                MoveToLane(++indexLane);
            }
            else if (!playerForLaneChange.controller.Player.isLocalPlayer && !playerForLaneChange._isOvertakingInLane)
            {
                Debug.LogError($"{controller.GetPlayerName()} overtaking in lane {indexLane} because {playerForLaneChange.controller.GetPlayerName()} ahead");
                OverTakingInLane(playerForLaneChange);
            }
        }

        // Moves back one lane when not overtaking or changing lanes and no rider in the lane below
        // is within OBSTACLE_DISTANCE; the local rider won't drop below lane 1, others won't drop
        // below lane 0.
        if (!modelPlayer.IsMoveToLane && !_isOvertakingInLane)
        {
            if (indexLane > (controller.Player.isLocalPlayer ? (int)PlayerController.BikeLane.Lane1 : (int)PlayerController.BikeLane.Lane0)
                && SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(indexLane - 1).Any(x => !x.modelPlayer.IsMoveToLane && x.controller.Player.sessionId != controller.Player.sessionId && IsNearObstacle(x.controller.Player.distance - x.modelPlayer.offset.z, controller.Player.distance - modelPlayer.offset.z)) == false
                && !modelPlayer.IsMoveToLane)
            {
                Debug.LogError($"{controller.GetPlayerName()} back lane {(indexLane - 1)} because noone ahead and the left");
                MoveToLane(--indexLane);
            }
        }

    }
    /// <summary>
    /// Fades the overtaken rider by the gap: with the default 4, alpha = clamp01(1 - (range - 4) /
    /// 4), so range 2 gives 1.5, clamped to 1, and range 6 gives 0.5. The overtake ends once the
    /// range reaches OVERTAKING_DISTANCE, and this code calls SetAlpha no more after that frame.
    /// </summary>
    private void TrakingOvertakingInLane()
    {
        if (_isOvertakingInLane)
        {
            var range = Mathf.Abs(_overtakingTargetPlayer.controller.Player.distance - _overtakingTargetPlayer.modelPlayer.offset.z - (controller.Player.distance - modelPlayer.offset.z));
            var alpha = Mathf.Clamp01(1f - (range - OVERTAKING_DISTANCE) / OVERTAKING_DISTANCE);
            _overtakingTargetPlayer.modelPlayer.SetAlpha(alpha);
            if (range >= OVERTAKING_DISTANCE)
            {
                _isOvertakingInLane = false;
            }

        }
    }

    /// <summary>
    /// Advances one segment: the old next point becomes the root, and the following index is found
    /// from the root's place in the list. Past the last point the race finishes; with 10 points,
    /// moving the root to point 9 gives nextPoint 10, which is out of range, so SetFinishGame runs.
    /// </summary>
    private void SetNextRoad()
    {
        rootPointObj = nextPointObj;
        IndexRoad = nextIndexRoad;
        var nextPoint = pathPoints.IndexOf(rootPointObj.transform) + 1;
        nextIndexRoad = nextPoint;

        if (nextPoint < pathPoints.Count)
        {
            nextPointObj = pathPoints[nextPoint].gameObject;
            return;
        }
        SetFinishGame();
    }

    /// <summary>
    /// finishTime is recorded from GameController's timeCount before FinishGame raises
    /// playerFinish, so listeners see it set.
    /// </summary>
    private void SetFinishGame()
    {
        Debug.LogError("FinishGame");
        finishTime = GameController.Instance.timeCount;
        isFinish = true;
        FinishGame();
    }
    private void ResetLean()
    {
        isLean = false;
        // After a negative lean the target is 359.5, otherwise 0.
        modelPlayer?.UpdateAngle(angleLean < 0 ? 359.5f : 0, true);
    }
    /// <summary>
    /// The lean is computed once per lean: the signed angle around up between the direction to the
    /// next point and the direction to the one after, both flattened to the rider's height. A next
    /// point straight ahead with the following point to the right gives a positive angle. Later
    /// calls only reapply angleLean until ResetLean clears isLean.
    /// </summary>
    void SetLean()
    {
        if (!isLean)
        {
            isLean = true;
            int nextpathRoad = nextIndexRoad + 1;
            if (nextpathRoad <= pathPoints.Count - 1)
            {
                Vector3 rbPos = transform.position;
                Vector3 routeP0 = pathPoints[nextIndexRoad].position;
                routeP0.y = rbPos.y;
                Vector3 routeP1 = pathPoints[nextpathRoad].position;
                routeP1.y = rbPos.y;
                Vector3 vecForward = routeP0 - rbPos;
                Vector3 vecRoute = routeP1 - rbPos;
                angleLean = Vector3.SignedAngle(vecForward, vecRoute, Vector3.up);
                modelPlayer?.SetAngle(angleLean);
            }
        }
        modelPlayer?.UpdateAngle(angleLean, false);
    }
    /// <summary>
    /// Creates the info panel once at the model's PosPlayer and refreshes its data on each call.
    /// The map marker uses the GameObject's name. In modes 2, 3 and 6, users who are not admins get
    /// player positions hidden through GameController.
    /// </summary>
    public void SetDataInit(int indexInList, string nameM, bool isLocal)
    {
        Debug.LogError("Set Info ........");
        if (!info)
        {
            info = SingletonMonoBehaviour<GameController>.Instance.CreateInfo(GetComponent<ModelPlayerComponent>().PosPlayer);
        }
        info.SetData(indexInList, nameM, isLocal, IndexAvatar);
        if (posComponent)
        {
            if (RoomManager.mode != (int)CourseMode.Spectator) posComponent.CreatePosition();
        }
        //=====
        if (MapComponent) MapComponent.createMaker(name);
        if (Map)
        {
            Map.GetBikePlayers();
        }
        if (RoomManager.mode == 2 || RoomManager.mode == 3 || RoomManager.mode == 6)
        {
            if (RuntimeData.user.type != UserType.ADMIN)
            {
                SingletonMonoBehaviour<GameController>.Instance.DisplayPosPlayer(false);
            }
        }

    }
    /// <summary>
    /// The id is compared with the raw field before it is assigned, so the panel and map avatar
    /// refresh only when the id changes from the current, possibly random, one. Numbers that don't
    /// parse leave the previous ids in place, but the colour is always overwritten. The model
    /// reloads with the stored gender, and the fourth argument is true while the rider isn't
    /// running.
    /// </summary>
    public void SetIndexAvatar(string indexAvatar, string indexBicycle, string bicycleColor, string gender)
    {
        if (int.TryParse(indexAvatar, out var ia))
        {
            if (this.indexAvatar != ia)
            {
                info?.CanShow(true);
                info?.UpdateAvatar(ia);
                posComponent?.UpdateAvatar(ia);
            }
            IndexAvatar = ia;

        }
        if (int.TryParse(indexBicycle, out var ib))
        {
            IndexBicycle = ib;
        }
        BicycleColor = bicycleColor;
        if (int.TryParse(gender, out var g))
        {
            playerGender = g;
        }
        if (modelPlayer)
        {
            modelPlayer.LoadModel(IndexAvatar, IndexBicycle, BicycleColor, !IsRunning, playerGender, false);
        }
    }
    /// <summary>
    /// Acts only when the parsed gender changes. Value 1 passes true to ChangeGender and false to
    /// UpdateGender, and any other value the reverse. A CustomPlayer child with an Animator is
    /// needed, and that Animator gets the serialized controller.
    /// </summary>
    public void SetBikerGender(string bikerGender)
    {
        if (int.TryParse(bikerGender, out var g))
        {
            if (playerGender != g)
            {
                playerGender = g;
                var CustomPlayer = GetComponentInChildren<CustomPlayer>();
                CustomPlayer.ChangeGender(g == 1 ? true : false);
                CustomPlayer.GetComponentInChildren<Animator>().runtimeAnimatorController = animator;
                if (modelPlayer)
                {
                    modelPlayer.UpdateGender(g != 1);
                }
            }
        }
    }
    /// <summary>
    /// A zero position counts as no data and is ignored. When the reported indexRoad differs, the
    /// selected rider records the average speed and the local one sets resistance, both with
    /// indices from before the move; then SetNextRoad advances one segment, so a jump of several
    /// indices is followed one step per update.
    /// </summary>
    public void UpdatePlayerState(global::jp.co.galvivio.Application.RoomManagement.Player player)
    {
        Vector3 localPos = new Vector3(player.position.x, player.position.y, player.position.z);
        if (localPos == Vector3.zero) return;
        videoTime = player.videoTime;
        Speed = IsFinishRoad ? 0 : player.speed;
        if (IndexRoad != player.indexRoad)
        {
            if (player.selected)
            {
                SingletonMonoBehaviour<CourseDataEncoder>.Instance.SetAverageSpeed(nextIndexRoad, SingletonMonoBehaviour<GameController>.Instance.GetVideoTime());
            }
            if (player.isLocalPlayer)
            {
                SingletonMonoBehaviour<CourseDataEncoder>.Instance.SetResistanceLevel(IndexRoad);
            }
            SetNextRoad();
        }
        CurrentLength = player.distance;
        targetPosition = localPos;
    }

    /// <summary>
    /// While the model is changing lanes it gets the remaining distance to the target. SmoothDamp
    /// then eases toward the last network position, and the lane and overtaking checks run on the
    /// new position.
    /// </summary>
    private void Move()
    {
        if (modelPlayer.IsMoveToLane)
        {
            modelPlayer.UpdateLanePosition(Vector3.Distance(targetPosition, transform.position));
        }
        Vector3 newPosition = Vector3.SmoothDamp(transform.position, targetPosition, ref currentVelocity, smoothTime);
        transform.position = newPosition;
        TrackingLane();
        TrakingOvertakingInLane();
    }
    public void UpdateAnimator(bool enable)
    {
        posComponent.UpdateAnimator(enable);
    }
    public void EnableEffect(bool enable)
    {
        playerWindComponent.EnableEffect(enable);
    }
    /// <summary>
    /// Selected riders are shown in slot 0/0 and others in their start slot; nothing happens
    /// without a model component.
    /// </summary>
    public void SetLane(bool selected)
    {
        if (modelPlayer)
        {
            if (selected) ChangeRoadLane(0, 0, isLaneLeft);
            else ChangeRoadLane(indexRoadStart, indexLane, isLaneLeft);
        }
    }
    /// <summary>
    /// Removes the map position, the info panel and this GameObject; OnDestroy then unsubscribes
    /// ShowLike.
    /// </summary>
    public void DestroyBiker()
    {
        posComponent.DestroyPos();
        if (info)
        {
            Destroy(info.gameObject);
        }
        Destroy(this.gameObject);
    }
    private void OnDestroy()
    {
        RoomManager.Instance.GameRoom.onPlayerLiked -= ShowLike;
    }
    /// <summary>
    /// True when two positions along the course are no more than OBSTACLE_DISTANCE apart, as with
    /// 50.0 and 50.8 at the default 1.0.
    /// </summary>
    bool IsNearObstacle(float a, float b)
    {
        return Mathf.Abs(a - b) <= OBSTACLE_DISTANCE;
    }
    #endregion
}
