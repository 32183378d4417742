/*
 * Keeps the race HUD's rider list in step with the room. A row is created for each rider that
 * PlayerManager reports joining, removed when the room publishes a removal, and the whole panel is
 * disabled when the course finishes. A coroutine loop re-sorts the rows by new_rank about every
 * half second and decides which rows are visible around the selected rider. It then moves the rows
 * into place and recentres the scroll view; share-ride mode shows only a few rows and puts spacer
 * lines at the gaps. Update runs the nearest-rider filter, overtake detection and the rank display
 * each frame. Two fields are shared across almost every method: currentPlayer is the highlighted
 * row, and localPlayer is the row for this client's own rider.
 */
using System.Collections;
using System.Collections.Generic;
using Colyseus.Schema;
using RBLib;
using UnityEngine;
using UnityEngine.UI;
using UtageExtensions;
using jp.co.galvivio.Application.RoomManagement;
using Random = UnityEngine.Random;

/// <summary>
/// Orders PlayerItem rows by their distance field, ascending, so the smallest distance sorts first.
/// If either side is null, the pair is reported as equal instead of reading its distance.
/// </summary>
public class SortDistance : IComparer<PlayerItem>
{
    public int Compare(PlayerItem x, PlayerItem y)
    {
        if (x == null || y == null)
        {
            return 0;
        }

        return x.distance.CompareTo(y.distance);
    }
}

public class ListPlayerPanel : SingletonMonoBehaviour<ListPlayerPanel>
{
    [SerializeField] private ScrollRectEnsureVisible customScrollRect;
    [SerializeField] private Transform container;
    [SerializeField] private GameObject prefab;
    [SerializeField] private GameObject shareRidePrefab;
    [SerializeField] private NewStatsComponent newStatsComponent;
    /// <summary>
    /// The highlighted row. In spectator use it is the rider being viewed. AddItem, ViewPlayer and
    /// SelectPlayer change it, and UpdatePlayerListData reads its power and road index.
    /// </summary>
    [SerializeField] private PlayerItem currentPlayer;
    public PlayerItem CurrentPlayerSelected => currentPlayer;
    /// <summary>
    /// The row of this client's own rider. AddItem sets it when an isLocalPlayer rider arrives for
    /// a user whose type is not 1. The distance gaps in AddItem and UpdatePlayerListData are
    /// measured from it.
    /// </summary>
    public PlayerItem localPlayer;
    /// <summary>
    /// Holds every added row. ChangePlayerPosition and SetInitialRankPos re-sort it by ascending
    /// new_rank, and a row's index in it becomes its animated slot.
    /// </summary>
    public List<PlayerItem> playerItems = new List<PlayerItem>();
    public List<BikePlayer> lane0 = new List<BikePlayer>();
    public List<BikePlayer> lane1 = new List<BikePlayer>();
    public List<BikePlayer> lane2 = new List<BikePlayer>();
    /// <summary>
    /// Maps lane 0, 1 or 2 to its list. Any other index returns null, so callers must check the
    /// result.
    /// </summary>
    public List<BikePlayer> GetPlayerInLane(int laneIndex)
    {
        switch (laneIndex)
        {
            case 0:
                return lane0;
            case 1:
                return lane1;
            case 2:
                return lane2;
            default:
                return null;
        }
        
    }
    /// <summary>
    /// Spacer rects built by CreateLineShareRide. The share-ride layout moves them between visible
    /// rows whose indices are not adjacent.
    /// </summary>
    public List<Transform> emptyLineTranformList = new List<Transform>();
    /// <summary>
    /// Caps the number of visible share-ride rows at four. It also sets the spacer count, 4 - 2 =
    /// 2.
    /// </summary>
    private const int SHARE_RIDE_PLAYER_SHOW_LIST = 4;
    /// <summary>
    /// While true, ChangePlayerPosition takes its drag path. That path calls ChangePosition without
    /// animation and does not recentre the scroll view.
    /// </summary>
    public bool isDrag = false;
    float timeChangeDrag = 0f;
    private GameObject PlayerListMark;
    public PlayerItem pl;
    public Text header;
    // Raised when the local rider moves up past another rider; the message names the one passed.
    public event System.Action<MessageData> OnPlayerOverTake;
    /// <summary>
    /// Holds the local rider's rank from the previous CheckOverTake call. It starts at 0, so the
    /// first call only records a rank and raises nothing.
    /// </summary>
    private int lastLocalRank;

    /// <summary>
    /// Subscribes the join, remove and finish handlers. OnDestroy removes the same three.
    /// </summary>
    private void OnEnable()
    {
        if (PlayerManager.Instance != null)
        {
            PlayerManager.Instance.OnPlayerJoinGame += AddPlayer;
            RoomManager.Instance.GameRoom.OnPublisherRemovePlayer += (RemovePlayer);
            RoomManager.Instance.GameRoom.OnPublisherFinishGame += OnEndCourse;
            
        }
        // The header text depends only on whether the room is in spectator mode.
        header.text = RoomManager.mode == (int)CourseMode.Spectator ? "選手一覧" : "近くのライダー";
    }

    bool loadData;

    /// <summary>
    /// Starts the position loop and the drag coroutine. Both stop when OnEndCourse calls
    /// StopAllCoroutines. Only share-ride mode builds the spacer lines.
    /// </summary>
    void Start()
    {
        PlayerListMark = transform.GetChild(0).GetChild(0).gameObject;
        StartCoroutine(ChangePlayerPosition());
        StartCoroutine(ResetDragStatus());
        if (PlayerManager.Instance.IsShareRideMode)
        {
            CreateLineShareRide();
        }
    }

    private void CreateLineShareRide()
    {
        // Builds SHARE_RIDE_PLAYER_SHOW_LIST - 2 = 2 spacers. Each is an inactive 500×5 rect
        // parented under the list container.
        for (int i = 0; i < SHARE_RIDE_PLAYER_SHOW_LIST - 2; i++)
        {
            GameObject go = new GameObject();
            go.transform.SetParent(container);
            var rect = go.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(500, 5);
            go.SetActive(false);
            emptyLineTranformList.Add(rect);
        }
    }

    /// <summary>
    /// Outside spectator mode, the nearest-five filter runs only when there are two or more rows
    /// and share-ride is off. In spectator mode, the canvas is shown whenever at least one row
    /// exists.
    /// </summary>
    void Update()
    {
        if (RoomManager.mode != (int)CourseMode.Spectator)
        {
            if (playerItems.Count > 1 && !PlayerManager.Instance.IsShareRideMode)
            {
                GetPlayerNearest();
            }
        }
        else
        {
            if (playerItems.Count > 0)
            {
                GetComponentInChildren<Canvas>(true).enabled = true;
            }
            else
            {
                GetComponentInChildren<Canvas>(true).enabled = false;
            }
        }


        CheckOverTake();

        // Runs on every 10th frame, about six times a second at 60 fps. It pushes the highlighted
        // rider's rank and the row count to the rank view.
        if (Time.frameCount % 10 == 0)
        {
            if (currentPlayer)
                GameController.Instance.UpdateRankView(currentPlayer.player.rank, playerItems.Count);
        }
    }

    /// <summary>
    /// Rank numbers fall as a rider moves up, so a lower rank than last frame means the local rider
    /// has overtaken someone. For example, if the last rank was 5 and it is now 4, the row now at
    /// rank 5 (rankNow + 1) is the rider just passed, and its name goes into the event. A rank of 0
    /// or less on either frame is skipped. When several places are gained at once, only the rider
    /// directly behind is named.
    /// </summary>
    private void CheckOverTake()
    {
        if (localPlayer == null || localPlayer.player == null)
            return;
        int rankNow = localPlayer.player.rank;
        if (lastLocalRank > 0 && rankNow > 0 && rankNow < lastLocalRank)
        {
            var passed = playerItems.Find(x => x != localPlayer && x.player != null && x.player.rank == rankNow + 1);
            if (passed != null)
            {
                OnPlayerOverTake?.Invoke(new MessageData
                {
                    type = MessageDataType.PLAYER_OVERTAKE.ToString(),
                    overTakedPlayerName = passed.player.name,
                    data = new MessagePlayerData
                    {
                        userId = (int)localPlayer.player.userId,
                        name = localPlayer.player.name,
                        rank = rankNow,
                        distance = localPlayer.player.distance
                    }
                });
            }
        }
        lastLocalRank = rankNow;
    }

    /// <summary>
    /// Passes the power display toggle to every row.
    /// </summary>
    public void OnOffPWR(bool status)
    {
        foreach (var p in playerItems)
        {
            p.OnOffPWR(status);
        }
    }

    /// <summary>
    /// Sorts a copy of the list, so the rank order in playerItems, which gives the animated slots,
    /// is left as it is. For example, with 8 rows the five smallest distances stay active and the
    /// other three are hidden.
    /// </summary>
    private void GetPlayerNearest()
    {
        List<PlayerItem> playerCopy = new List<PlayerItem>(playerItems);
        SortDistance comparer = new SortDistance();
        playerCopy.Sort(comparer);
        for (int i = 0; i < playerCopy.Count; i++)
        {
            playerCopy[i].gameObject.SetActive(i < 5);
        }
    }

    public void SetupData()
    {
    }

    /// <summary>
    /// Outside ghost racing mode, a ghost rider is dropped unless this user owns it or the room is
    /// in spectator mode. Other riders are queued for AddItem.
    /// </summary>
    private void AddPlayer(jp.co.galvivio.Application.RoomManagement.Player player)
    {
        if (!PlayerManager.Instance.IsGhostRacingMode)
        {
            if (player.type == PlayerType.GHOST.ToPlayerString())
            {
                //仮想ライダーデータの場合
                //自分が作成したデータではない場合HuD上には乗せない。
                if (player.owner != RuntimeData.user.info.userId && RoomManager.mode != (int)CourseMode.Spectator)
                {
                    return;
                }
            }
        }

        StartCoroutine(AddItem(player));
    }

    /// <summary>
    /// Hides the like button on every row.
    /// </summary>
    public void HideLikeButton()
    {
        if (playerItems.Count > 0)
        {
            foreach (var player in playerItems)
                player.btnLike.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the like button on every row.
    /// </summary>
    public void ShowLikeButton()
    {
        if (playerItems.Count > 0)
        {
            foreach (var player in playerItems)
                player.btnLike.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Waits until the container exists, then builds the row from the share-ride or normal prefab.
    /// The starting distance is the gap to localPlayer, or 0 if the local rider has not arrived
    /// yet. Users of type 1 take the spectator branch; all other users take the rider branch.
    /// </summary>
    private IEnumerator AddItem(jp.co.galvivio.Application.RoomManagement.Player player)
    {
        yield return new WaitUntil(() => container != null);

        var item = Instantiate(PlayerManager.Instance.IsShareRideMode ? shareRidePrefab : prefab, container);

        var itemComponent = item.GetComponent<PlayerItem>();
        itemComponent.btnSelect.onClick.AddListener(() =>
        {
        });

        if (localPlayer)
        {
            itemComponent.UpdateDistanceOnCreate(Mathf.Abs(localPlayer.player.distance - player.distance));
        }
        else
        {
            itemComponent.UpdateDistanceOnCreate(0);
        }

        // Passes playerItems.Count + 1 as the second argument. The row is appended further down,
        // so the first rider gets 1, the second 2, and so on.
        itemComponent.SetData(player, playerItems.Count + 1);
        if (RuntimeData.user.type != 1)
        {
            if (itemComponent.player.isLocalPlayer)
            {
                // Only the local rider's row subscribes, so every change to the local rider's
                // state refreshes all rows at once.
                player.OnChange += (changes) =>
                {
                    UpdatePlayerListData();
                };
            }

            itemComponent.btnSelect.onClick.AddListener(() =>
            {
            });
            if (player.isLocalPlayer)
            {
                if (currentPlayer != null)
                {
                    currentPlayer.UnSelect();
                }
            

                // The same row becomes both the highlighted row and the local reference.
                currentPlayer = localPlayer = itemComponent;
                customScrollRect.CenterOnItem(currentPlayer.GetComponent<RectTransform>());
                currentPlayer.Select();
                currentPlayer.player.selected = true;
            }
            else
            {
                if (currentPlayer != null)
                {
                    // Hides a newly joined row if it ranks too far from the highlighted rider. For
                    // example, with the current rank at 3 and the new rider at 20, the gap is 17 >
                    // 15, so the row is hidden. With the current rank at 20 and the new rider at
                    // 5, the gap is 15 ≥ 15, so it is also hidden.
                    if (currentPlayer.player.rank - player.rank >= 15 ||
                        player.rank - currentPlayer.player.rank > 15)
                    {
                        item.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // Spectators refresh on every state change. In mode 5, distances are taken from the
            // followed rider instead of the local one; with neither, the distance stays as created.
            player.OnChange += (changes) =>
            {
                if (itemComponent != null) itemComponent.UpdateData(0f);
                if (!player.isLocalPlayer && RoomManager.mode != (int)CourseMode.Spectator && localPlayer)
                    itemComponent.UpdateDistanceLocal(Mathf.Abs(localPlayer.player.distance - player.distance));
                else
                {
                    if (RoomManager.mode == (int)CourseMode.Spectator && currentPlayer && currentPlayer.player != player)
                        itemComponent.UpdateDistanceLocal(Mathf.Abs(currentPlayer.player.distance - player.distance));
                    else
                    {
                        if (RoomManager.mode == (int)CourseMode.Spectator && currentPlayer && currentPlayer.player == player)
                            itemComponent.playerModel.customPlayer.SetAlpha(CustomPlayer.RendererMode.Normal, 1f);
                    }
                }
            };

            // Selecting a row syncs it into GameController and switches the highlight through
            // ViewPlayer. It then disables that row's own select button; ViewPlayer re-enables it
            // once another row is chosen. When the mode is not 4, the like button is moved to the
            // row's local origin and shown.
            itemComponent.btnSelect.onClick.AddListener(() =>
            {
                GameController.Instance.SyncItem(itemComponent.player);
                GameController.Instance.ShowRank(RoomManager.mode != (int)CourseMode.Spectator);
                ViewPlayer(itemComponent);
                itemComponent.btnSelect.enabled = false;
                if (RoomManager.mode != 4)
                {
                    itemComponent.btnLike.gameObject.GetComponent<RectTransform>().localPosition = Vector2.zero;
                    itemComponent.btnLike.enabled = true;
                    itemComponent.btnLike.gameObject.SetActive(true);
                }
            });
        }

        Debug.Log("Add player: " + itemComponent.player.name);
        playerItems.Add(itemComponent);
        // Outside spectator mode, the canvas stays hidden while only one row exists and is shown
        // from two rows on.
        if (RoomManager.mode != (int)CourseMode.Spectator)
        {
            if (playerItems.Count == 1)
            {
                GetComponentInChildren<Canvas>(true).enabled = false;
            }

            if (playerItems.Count > 1)
            {
                GetComponentInChildren<Canvas>(true).enabled = true;
            }
        }
        else
        {
            Debug.Log("CCCCCCCCCCCCCCCCCCCCCCCCCCCCCCC " + playerItems.Count);
            if (playerItems.Count == 1)
            {
                // In spectator mode, the first row to arrive is selected automatically by invoking
                // its click handler.
                itemComponent.btnSelect.onClick.Invoke();
            }
        }


        // Each new row starts with its power display off. The count text is then refreshed and the
        // rows are reordered by rank.
        itemComponent.OnOffPWR(false);
        UpdatePlayerCountText();
        SetInitialRankPos();
    }

    /// <summary>
    /// Sends currentPlayer's power, and the corner at its road index, to the stats panel. Each row
    /// then gets its video-time difference from the local rider, and non-local rows also get the
    /// absolute distance gap. For example, 120 against 150 shows 30. Both currentPlayer and
    /// localPlayer must be set before this runs.
    /// </summary>
    void UpdatePlayerListData()
    {
        newStatsComponent.UpdatePower(currentPlayer.player.power);
        newStatsComponent.UpdateAngle(CourseDataEncoder.Instance.GetCorner(currentPlayer.player.indexRoad));
        foreach (var p in playerItems)
        {
            if (p != null)
            {
                p.UpdateData(localPlayer.player.videoTime - p.player.videoTime);
            }

            if (!p.player.isLocalPlayer)
            {
                float distanceVal = localPlayer.player.distance - p.player.distance;
                p.UpdateDistanceLocal(Mathf.Abs(distanceVal));
            }
        }
    }
    /// <summary>
    /// For users whose type is not 1, the selection first moves to a neighbour when the rider being
    /// removed is the highlighted one. The loop then deletes the first row with a matching
    /// sessionId. The break is required because changing the list inside foreach would throw on the
    /// next step.
    /// </summary>
    public void RemovePlayer(string id)
    {
        if (RuntimeData.user.type != 1)
        {
            if (currentPlayer.player.sessionId == id)
            {
                AutoChangePlayer();
            }

            foreach (var player in playerItems)
            {
                if (player.player.sessionId == id)
                {
                    playerItems.Remove(player);
                    Destroy(player.gameObject);
                    break;
                }
            }
        }
        else
        {
            foreach (var player in playerItems)
            {
                if (player.player.sessionId == id)
                {
                    playerItems.Remove(player);
                    Destroy(player.gameObject);
                    break;
                }
            }
        }

        UpdatePlayerCountText();
        // Hides the list once only one rider remains.
        if (playerItems.Count == 1)
        {
            GetComponentInChildren<Canvas>(true).enabled = false;
        }
    }

    /// <summary>
    /// Prefers the row ranked one place better (rank - 1), then the row one place worse, and
    /// otherwise the local row. For example, from rank 4 it tries rank 3, then rank 5, then the
    /// local rider.
    /// </summary>
    private void AutoChangePlayer()
    {
        PlayerItem nextChangePlayer = null;
        PlayerItem previousChangePlayer = null;
        foreach (var playerItem in playerItems)
        {
            if (playerItem.player.rank == currentPlayer.player.rank - 1)
            {
                nextChangePlayer = playerItem;
            }

            if (playerItem.player.rank == currentPlayer.player.rank + 1)
            {
                previousChangePlayer = playerItem;
            }

            if (nextChangePlayer != null && previousChangePlayer != null) break;
        }

        if (nextChangePlayer != null)
        {
            SelectPlayer(nextChangePlayer);
            return;
        }

        if (previousChangePlayer != null)
        {
            SelectPlayer(previousChangePlayer);
            return;
        }

        SelectPlayer(localPlayer);
    }

    /// <summary>
    /// Clears the previous row's selected flag, hides its like button and re-enables its select
    /// button before highlighting the new row. For type-1 users it also switches the spectator
    /// camera to the new rider's sessionId.
    /// </summary>
    private void ViewPlayer(PlayerItem playerItem)
    {
        Debug.Log("Name player: " + playerItem.player.sessionId);
        if (currentPlayer != null)
        {
            currentPlayer.player.selected = false;

            currentPlayer.btnLike.gameObject.SetActive(false);
            currentPlayer.btnSelect.enabled = true;
            currentPlayer.UnSelect();
        }

        playerItem.Select();
        currentPlayer = playerItem;
        currentPlayer.player.selected = true;
        if (RuntimeData.user.type == 1)
            FindObjectOfType<GameController>().SpectatorViewChange(currentPlayer.player.sessionId, currentPlayer?.player);
    }

    /// <summary>
    /// Expects currentPlayer to be non-null. When isPlayer is true, the selected flags on both rows
    /// are left as they are; only the visuals change.
    /// </summary>
    private void SelectPlayer(PlayerItem playerItem, bool isPlayer = false)
    {
        if (!isPlayer)
        {
            currentPlayer.player.selected = false;
        }

        currentPlayer.btnLike.gameObject.SetActive(false);
        currentPlayer.btnSelect.enabled = true;
        currentPlayer.UnSelect();

        playerItem.Select();
        currentPlayer = playerItem;
        if (!isPlayer)
        {
            currentPlayer.player.selected = true;
        }
    }

    /// <summary>
    /// For type-1 users, this hides the rank and sets the speed, cadence, heart-rate and calorie
    /// readouts to 0. It then clears the spectator view and unhighlights the row without choosing
    /// another. Other users simply go back to their own row.
    /// </summary>
    public void BackLocalPlayer()
    {
        if (RuntimeData.user.type == 1)
        {
            GameController.Instance.ShowRank(false);
            GameController.playerStats.OnSpeedChange?.Invoke(0);
            GameController.playerStats.OnCadenceChange?.Invoke(0);
            GameController.playerStats.OnHeartRateChange?.Invoke(0);
            GameController.playerStats.OnCaloChange?.Invoke(0);
            FindObjectOfType<GameController>().SpectatorViewChange(null, null);
            if (currentPlayer)
            {
                currentPlayer.player.selected = false;
                currentPlayer.btnSelect.enabled = true;
                currentPlayer.btnLike.gameObject.SetActive(false);
                currentPlayer.UnSelect();
            }
        }
        else
        {
            SelectPlayer(localPlayer);
        }
    }

    /// <summary>
    /// Places each row at sibling index rank - 1, so rank 1 becomes the first child. Note that it
    /// sorts by new_rank but places rows by player.rank.
    /// </summary>
    public void SetInitialRankPos()
    {
        playerItems.Sort((a, b) => a.new_rank.CompareTo(b.new_rank));
        foreach (var player in playerItems)
        {
            player.transform.SetSiblingIndex(player.player.rank - 1);
        }
    }

    /// <summary>
    /// Runs forever until the coroutines are stopped. Each pass re-sorts by new_rank and takes
    /// about 0.5 s in total. With no highlighted row, rows with new_rank 0 to 29 are visible.
    /// Otherwise a row is visible within 14 ranks ahead or 15 behind; for example, with the current
    /// row at 20, ranks 6 to 35 are shown. The local row is never hidden by this window.
    /// </summary>
    IEnumerator ChangePlayerPosition()
    {
        while (true)
        {
            playerItems.Sort((a, b) => a.new_rank.CompareTo(b.new_rank));
            if (isDrag)
            {
                yield return new WaitForSeconds(0.25f);
                foreach (var player in playerItems)
                {
                    if (currentPlayer == null)
                    {
                        bool isHidden = player.new_rank < 0 || player.new_rank > (30 - 1);
                        player.gameObject.SetActive(!isHidden);
                    }
                    else if (!player.player.isLocalPlayer)
                    {
                        bool isHidden = player.new_rank < currentPlayer.new_rank - 14 ||
                                        player.new_rank > currentPlayer.new_rank + 15;
                        player.gameObject.SetActive(!isHidden);
                    }

                    player.ChangePosition();
                }

                yield return new WaitForSeconds(0.25f);
            }
            else
            {
                var index = 0;
                var listNumberShowInShareRide = new List<int>();
                // Builds a set of list indices to show. It first takes index 0, every host, and
                // rows whose new_rank lies strictly between one below and one above the current
                // row's. It then fills downward and upward from the current new_rank, stopping at
                // four. For example, with the current new_rank at 6 and only index 0 and index 6
                // chosen, indices 5 and 4 are added.
                if (PlayerManager.Instance.IsShareRideMode && localPlayer != null)
                {
                    foreach (var player in playerItems)
                    {
                        if (index == 0 || player.IsHost || (player.new_rank > currentPlayer.new_rank - 1 && player.new_rank < currentPlayer.new_rank + 1))
                        {
                            listNumberShowInShareRide.Add(index);
                        }

                        index++;
                    }

                    for (int i = currentPlayer.new_rank - 1; i > 0; i--)
                    {
                        if (listNumberShowInShareRide.Count >= SHARE_RIDE_PLAYER_SHOW_LIST) break;
                        if (listNumberShowInShareRide.Contains(i)) continue;
                        listNumberShowInShareRide.Add(i);
                    }

                    for (int i = currentPlayer.new_rank + 1; i < playerItems.Count; i++)
                    {
                        if (listNumberShowInShareRide.Count >= SHARE_RIDE_PLAYER_SHOW_LIST) break;
                        if (listNumberShowInShareRide.Contains(i)) continue;
                        listNumberShowInShareRide.Add(i);
                    }

                    // The indices are sorted so that gaps can be found below. Each pass first
                    // sends every spacer to the end of the container and hides it.
                    listNumberShowInShareRide.Sort();
                    foreach (var line in emptyLineTranformList)
                    {
                        line.transform.SetAsLastSibling();
                        line.SetActive(false);
                    }
                }

                index = 0;
                // Every row, hidden or not, animates to its sorted index. In share-ride mode,
                // visibility comes only from the chosen index set, not from the rank window.
                foreach (var player in playerItems)
                {
                    if (currentPlayer == null)
                    {
                        bool isHidden = player.new_rank < 0 || player.new_rank > (30 - 1);
                        player.gameObject.SetActive(!isHidden);
                    }
                    else if (!player.player.isLocalPlayer)
                    {
                        bool isHidden = player.new_rank < currentPlayer.new_rank - 14 ||
                                        player.new_rank > currentPlayer.new_rank + 15;
                        if (PlayerManager.Instance.IsShareRideMode)
                        {
                            isHidden = !listNumberShowInShareRide.Contains(index);
                        }

                        player.gameObject.SetActive(!isHidden);
                    }

                    player.ChangePositionWithAnimation(index++);
 
                }

                if (PlayerManager.Instance.IsShareRideMode)
                {
                    var index2 = 0;
                    // Shows a spacer after each gap in the sorted indices. For example, with {0,
                    // 4, 5, 6}, the gap after 0 puts a spacer at sibling index 1.
                    for (int i = 0; i < listNumberShowInShareRide.Count - 1; i++)
                    {
                        if (listNumberShowInShareRide[i + 1] > listNumberShowInShareRide[i] + 1)
                        {
                            emptyLineTranformList[index2].transform.SetSiblingIndex(i + 1);
                            emptyLineTranformList[index2++].SetActive(true);
                        }
                    }
                }

                // Recentres on the highlighted row after the first 0.25 s wait. This happens only
                // on the non-drag path.
                yield return new WaitForSeconds(0.25f);
                if (currentPlayer != null)
                {
                    customScrollRect.CenterOnItem(currentPlayer.GetComponent<RectTransform>());
                }

                yield return new WaitForSeconds(0.25f);
            }
        }
    }

    /// <summary>
    /// Switches the position loop to its drag path.
    /// </summary>
    public void OnListStartDrag()
    {
        isDrag = true;
        timeChangeDrag = 1f;
    }

    /// <summary>
    /// Keeps the position loop on its drag path while the list is being dragged.
    /// </summary>
    public void OnListDrag()
    {
        isDrag = true;
        timeChangeDrag = 1f;
    }

    public void OnListEndDrag()
    {
        timeChangeDrag = 1f;
    }

    IEnumerator ResetDragStatus()
    {
        yield return new WaitForSeconds(0.25f);
    }

    /// <summary>
    /// The rider count is shown at size 30 in front of the suffix.
    /// </summary>
    private void UpdatePlayerCountText()
    {
        GameController.Instance.PlayerJoin.text = $"<size=30>{playerItems.Count}</size> 入";
    }

    /// <summary>
    /// Stops every coroutine on this panel, including the position loop and any AddItem still
    /// waiting, and then hides the panel.
    /// </summary>
    public void OnEndCourse(ResultGame resultGame)
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Removes the three handlers that OnEnable added.
    /// </summary>
    private void OnDestroy()
    {
        PlayerManager.Instance.OnPlayerJoinGame -= AddPlayer;
        RoomManager.Instance.GameRoom.OnPublisherRemovePlayer -= (RemovePlayer);
        RoomManager.Instance.GameRoom.OnPublisherFinishGame -= OnEndCourse;
    }

    #region unittest

    /// <summary>
    /// Shuffles new_rank values and then animates each row to its current list index.
    /// </summary>
    public void TestChangePlayerPosition()
    {
        RandomRank();
        int index = 0;
        foreach (var player in playerItems)
        {
            player.ChangePositionWithAnimation(index++);
        }
    }

    /// <summary>
    /// The pool of ranks 1 to 30 that RandomRank moves between the two lists.
    /// </summary>
    private List<int> ranks1 = new List<int>()
        { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30 };

    List<int> ranks2 = new List<int>();

    /// <summary>
    /// Shuffles whichever list still holds the values into the other one, so successive calls move
    /// the pool back and forth.
    /// </summary>
    private void RandomRank()
    {
        if (ranks1.Count > 0)
        {
            RandomRank(ranks1, ranks2);
            for (var i = 0; i < ranks1.Count; i++)
            {
                playerItems[i].new_rank = ranks2[i];
            }
        }
        else
        {
            RandomRank(ranks2, ranks1);
            for (var i = 0; i < ranks1.Count; i++)
            {
                playerItems[i].new_rank = ranks1[i];
            }
        }
    }

    /// <summary>
    /// Draws a random index from 0 to Count - 1 on each step. The value is moved to the destination
    /// and removed from the source, which leaves the source empty. The drawn order is logged.
    /// </summary>
    private void RandomRank(List<int> ranks1, List<int> ranks2)
    {
        var count = ranks1.Count;
        string str = "";
        for (int i = 0; i < count; i++)
        {
            var index = Random.Range(0, ranks1.Count);
            var val = ranks1[index];
            ranks2.Add(val);
            ranks1.Remove(val);
            str += val.ToString() + " ";
        }

        Debug.Log(str);
    }

    #endregion
}
