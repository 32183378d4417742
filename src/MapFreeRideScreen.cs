/*
 * Runs the share-ride course map. It fetches the user's rides and all rides, orders them hosted
 * first, then registered, then the rest, and sets the create, edit, register and join buttons for
 * the focused ride. Register and cancel update the UI at once, call the share-ride API and reload
 * the course. Join opens a lobby room, and its ready event shows the join panel. The race button
 * writes the course info, gathers ghost and NPC options, moves the camera to the start checkpoint,
 * then connects a game room; that room's ready event saves the garage choices and loads the game
 * scene.
 */
using jp.co.galvivio.Application.RoomManagement;
using jp.co.galvivio.Application.Networking.CustomApi;
using static Networking.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx.Async;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MockAPI.Models;

public class MapFreeRideScreen : CourseMapScreen
{
    [SerializeField] protected Button btnRace;
    [SerializeField] protected Button btnDemo;
    [SerializeField] public GameObject loading;
    [SerializeField] CreateShareRideController _createShareRideController;
    [SerializeField] Button btnCreateSR;
    [SerializeField] Button btnEditSR;
    bool hasDownloadCourse;
    [SerializeField] JoinShareRideController _joinShareRideController;
    [SerializeField] Button btnJoinSR;
    bool canJoin;
    [SerializeField] Button btnRegisterSR;
    [SerializeField] GameObject registerRedMask;
    [SerializeField] Text txtBtnRegisterSR;
    [SerializeField] TemplateScreen templateScreen;
    /// <summary>
    /// Counts rides the user registered for but does not host. SortShareRideSpec recounts it, each
    /// register or cancel click shifts it by one, and it is shown on the template screen.
    /// </summary>
    private int registedCount;
    /// <summary>
    /// Counts rides the user hosts, as counted by SortShareRideSpec; UpdateUI disables creating a
    /// ride once this reaches 1.
    /// </summary>
    private int hostCount;
    [SerializeField] Text txtPlayerCount;
    private IsCameraMap mapCamera;
    /// <summary>
    /// OnEnable runs before Start, so the ride fetch begins before InitUI wires the buttons; both
    /// room events are unsubscribed in OnDisable.
    /// </summary>
    void OnEnable()
    {
        RoomManager.OnGameRoomReady += OnGameRoomReady;
        RoomManager.OnLobbyRoomReady += this.OnLobbyRoomReady;


        ListSRInit();
    }

    private void InitUI()
    {
        // Clears PlayerManager data left from an earlier session before the screen is used.
        this.Disconnect();
        mapCamera = FindObjectOfType<IsCameraMap>();
        toggleSortName.isValueChange.AddListener(ToggleNameChange);
        toggleSortTime.isValueChange.AddListener(ToggleTimeChange);
        btnCreateSR.onClick.AddListener(OnClickCreateSR);
        btnEditSR.onClick.AddListener(OnClickEditSR);
        btnJoinSR.onClick.AddListener(OnClickJoinSR);
        btnRegisterSR.onClick.AddListener(OnClickRegisterSR);
        // hostCount may still be 0 here if the fetch has not returned; GetShareRideInfos calls
        // UpdateUI again once the counts are known.
        UpdateUI();
    }

    public void UpdateUI()
    {
        // Creating is allowed only for a host user with no hosted ride yet; for example, hostCount
        // 1 or isHost false both leave the button disabled.
        if (hostCount >= 1 || !RuntimeData.user.info.isHost)
            btnCreateSR.interactable = false;
        else
            btnCreateSR.interactable = true;
    }

    public void ListSRInit()
    {
        // The counters are reset here because SortShareRideSpec only adds to them.
        registedCount = 0;
        hostCount = 0;
        // These buttons stay off until a ride is picked and CheckButtonSR sets them.
        btnDemo.gameObject.SetActive(false);
        btnEditSR.interactable = false;
        btnJoinSR.interactable = false;
        btnRegisterSR.interactable = false;
        txtBtnRegisterSR.text = "予約";
        // The fetch is not awaited, so the rest of this method runs before the list fills in.
        GetShareRideInfos().Forget();
        CheckRegistedAndHostCount();
        btnRace.interactable = false;
    }

    private void OnClickCreateSR()
    {
        _createShareRideController.ShowPanelCreateSR();
    }

    private void OnClickEditSR()
    {
        _createShareRideController.ShowPanelEditSR(null);
    }

    private void OnClickJoinSR()
    {
        // The lobby id is built from the focused ride id, the same way OnLobbyRoomReady builds it
        // for its log.
        string lobbyId = "SHARE_RIDE_LOBBY_"+RuntimeData.currentFocusShareRide.id;

        Dictionary<string, object> options = new Dictionary<string, object>
            {
                { "userId", RuntimeData.user.info.userId }
            };

        RoomManager.QuickConnect(lobbyId, options, Room.LOBBY_ROOM);
    }

    /// <summary>
    /// RoomManager raises this once the lobby connect from OnClickJoinSR succeeds; it is subscribed
    /// only while the screen is enabled.
    /// </summary>
    private void OnLobbyRoomReady()
    {
        var lobbyId = "SHARE_RIDE_LOBBY_" + RuntimeData.currentFocusShareRide.id;
        Debug.Log($"<color=green>LOBBY CONNECTED: {lobbyId}</color>");

        _joinShareRideController.ShowPanelJoinSR();
    }

    private void OnClickRegisterSR()
    {
        var btnTitle = btnRegisterSR.GetComponentInChildren<Text>();
        // The red mask shows the current registration state, so it decides whether this click
        // registers or cancels.
        if (!registerRedMask.activeInHierarchy)
        {
            btnTitle.text = "予約取り消し";
            registerRedMask.SetActive(true);
            // The UI, highlighter and counter change at once, without waiting for the server call.
            RegisterSR().Forget();
            RuntimeData.currentFocusShareRide.uiItem.SetHighlighter(true);
            registedCount++;
            templateScreen.txtRegistedCount.text = registedCount.ToString();
        }
        else
        {
            // Cancelling needs confirmation; nothing changes until the yes callback runs.
            UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "シェアライドを削除します。", delegate {
                btnTitle.text = "予約";
                registerRedMask.SetActive(false);
                CancelRegisterSR().Forget();
                RuntimeData.currentFocusShareRide.uiItem.SetHighlighter(false);
                registedCount--;
                templateScreen.txtRegistedCount.text = registedCount.ToString();
            }).SetTitle("");
        }
    }

    public async UniTask CancelRegisterSR()
    {
       // The flag is cleared only after the leave call completes; then the focused ride's course
       // is reloaded by its stored index.
       await ShareRide.LeaveShareRide(RuntimeData.currentFocusShareRide.id);
        RuntimeData.currentFocusShareRide.isUserRegisted = false;
        LoadShareRideCourse(RuntimeData.currentSRIndex).Forget();
    }

    public async UniTask RegisterSR()
    {
        // Mirrors CancelRegisterSR: it joins, marks the ride registered, then reloads the course
        // at currentSRIndex.
        await ShareRide.JoinShareRide(RuntimeData.currentFocusShareRide.id);
        RuntimeData.currentFocusShareRide.isUserRegisted = true;
        LoadShareRideCourse(RuntimeData.currentSRIndex).Forget();
    }

    void ToggleNameChange()
    {
        // When the name toggle is switched off, the list falls back to time order if that toggle
        // is on; with both off, nothing is resorted.
        if(toggleSortName.isOn)
        {
            SortShareRideName();
        }
        else if(toggleSortTime.isOn)
        {
            SortShareRideTime();
        }
    }

    void ToggleTimeChange()
    {
        // Uses the same fallback as ToggleNameChange, with time order taking priority.
        if(toggleSortTime.isOn)
        {
            SortShareRideTime();
        }
        else if(toggleSortName.isOn)
        {
            SortShareRideName();
        }
    }

    void OnDisable()
    {
        RoomManager.OnGameRoomReady -= OnGameRoomReady;
        RoomManager.OnLobbyRoomReady -= this.OnLobbyRoomReady;
    }

    void OnGameRoomReady()
    {
        Debug.Log("CONNECT SERVER SUCCESS!");
        StartCoroutine(JoinGame());
    }

    IEnumerator JoinGame()
    {
        // Waits one second after the game room is ready before setting up the player and loading
        // the scene.
        yield return new WaitForSeconds(1f);
        // With no BLE device connected, the ride runs in demo mode.
        BLEManager.Instance.IsDemo = BLEManager.Instance.connectedDevices.Count == 0;
        PlayerManager.Instance.IndexAvatarLocal = RuntimeData.user.info.garage.useAvatarId;
        PlayerManager.Instance.IndexBicycleLocal = RuntimeData.user.info.garage.useBicycleId;
        PlayerManager.Instance.BicycleColorLocal = RuntimeData.user.info.garage.bicycleFrameColor;
        PlayerManager.Instance.BikerGender = RuntimeData.user.info.gender;
        // The garage choices go to both PlayerManager and PlayerPrefs, and the prefs are saved
        // before the scene changes.
        PlayerPrefs.SetInt("SELECTED_AVATAR", RuntimeData.user.info.garage.useAvatarId);
        PlayerPrefs.SetInt("SELECTED_BICYCLE", RuntimeData.user.info.garage.useBicycleId);
        PlayerPrefs.SetString("BICYCLE_COLOR", RuntimeData.user.info.garage.bicycleFrameColor);
        PlayerPrefs.Save();
        // READY is sent to the game room before GameScene is loaded.
        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString());
        SceneManager.LoadScene("GameScene");
    }

    public void CheckButtonSR(int index)
    {
        // ParseExact throws if startAt does not match this pattern exactly.
        var date = DateTime.ParseExact(shareRideInfos[index].startAt, "yyyy-MM-ddTHH:mm:ss.fffZ", null,
            System.Globalization.DateTimeStyles.AdjustToUniversal);
        // Rides the user hosts can be edited but not registered for.
        if (RuntimeData.user.info.hostCoursesId.Contains(shareRideInfos[index].id))
        {
            btnEditSR.interactable = true;
            txtBtnRegisterSR.text = "予約";
            registerRedMask.SetActive(false);
            btnRegisterSR.interactable = false;
            TimeSpan diff = date - DateTime.UtcNow;
            // Join opens only from 15 minutes to 1 minute before the start. With the start at
            // 10:10:00 and now 10:00:00, diff is 600 s and join is enabled; at 10:09:30, diff is
            // 30 s and it is not.
            if(diff.TotalSeconds <= 900 && diff.TotalSeconds >= 60)
              btnJoinSR.interactable = true;
            else
              btnJoinSR.interactable = false;
        }
        else
        {
                btnEditSR.interactable = false;
            if (!shareRideInfos[index].isUserRegisted)
            {
                btnJoinSR.interactable = false;

                // The register limit reads the count on the user info, not this screen's
                // registedCount; at 3 or more, new registrations are blocked.
                if (RuntimeData.user.info.registedCount >= 3)
                {
                    txtBtnRegisterSR.text = "予約";
                    btnRegisterSR.interactable = false;
                }
                else
                {
                    txtBtnRegisterSR.text = "予約";
                    btnRegisterSR.interactable = true;
                }
                registerRedMask.SetActive(false);
            }
            else
            {
                // A registered ride offers cancel and uses the same join window as hosted rides.
                txtBtnRegisterSR.text = "予約取り消し";
                btnRegisterSR.interactable = true;
                registerRedMask.SetActive(true);
                TimeSpan diff = date - DateTime.UtcNow;
                if (diff.TotalSeconds <= 900 && diff.TotalSeconds >= 60)
                    btnJoinSR.interactable = true;
                else
                    btnJoinSR.interactable = false;
            }

        }


    }

    /// <summary>
    /// Picking a course turns on the download button, and the race button once the course has
    /// loaded.
    /// </summary>
    protected override void OnClickItem(int index)
    {
        // The race button stays off until LoadShareRideCourse completes; the continuation then
        // turns it on.
        btnRace.interactable = false;
        btnDownload.interactable = true;
        LoadShareRideCourse(index).ContinueWith(() => btnRace.interactable = true).Forget();
    }


    private void Disconnect()
    {
        PlayerManager.Instance.ClearData();
    }

    protected override void Start()
    {
        base.Start();
        scrollGhost.HideAll();
        // scrollGhost rows are filled as share-ride participants rather than ghosts.
        scrollGhost.OnCreateOneItem = this.CreateOneItemSharePlayer;
        btnRace.onClick.AddListener(() =>
        {
            joinRoom();
        });
        InitUI();
    }

    void joinRoom()
    {
        // The course info is written as JSON to the video data path for the course ID before
        // connecting.
        FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID), JsonUtility.ToJson(RuntimeData.courseInfo));
        // Every rider of the same course gets the same room name, FREERIDE_ plus the course ID.
        string roomName = "FREERIDE_" + RuntimeData.courseInfo.ID;
        Debug.Log(RuntimeData.user.info.nickname);
        Debug.Log(RuntimeData.user.info.userId);
        RuntimeData.user.type = RuntimeData.UserType.Online;
        Dictionary<string, object> options = new Dictionary<string, object>
            {
                { "name", RuntimeData.user.info.nickname },
                { "userId", RuntimeData.user.info.userId },
                { "clientType", "PLAYER"}
            };
        RuntimeData.ghostRankingList.Clear();
        // A ghost is added only while the selected-ghost panel is visible. The selected item holds
        // either a past race record, sent as recordId, or a ghost, sent as ghostId.
        if (this.ghostInfoSelected.activeSelf)
        {
            GhostData<ResultGame> ghostData = this.currentGhostSelectItem?.CurrentData as GhostData<ResultGame>;

            if (ghostData != null)
            {
                RuntimeData.GhostInfo = ghostData.data;
                options.Add("recordId", ghostData.id);
                // ghostRankingList receives the opponent entries; it is cleared above so entries
                // from an earlier race do not remain.
                RuntimeData.ghostRankingList.Add(new GhostInfo() { id = ghostData.id, time = (int)ghostData.data.time, name = ghostData.name });
            }
            else
            {
                var ghostInfo = this.currentGhostSelectItem?.CurrentData as GhostData<GhostInfo>;
                if(ghostInfo != null)
                {
                    options.Add("ghostId", ghostInfo.id);
                    RuntimeData.ghostRankingList.Add(new GhostInfo() { id = ghostInfo.id, time = ghostInfo.data.time , name = ghostInfo.name});
                }
            }
        }


        // NPC ids are sent only when the toggle is on and the list is not empty; the NPC entries
        // are also added to the ranking list.
        if (this.npcToggle.isOn && this.m_npcList.Count > 0)
        {
            options.Add("npc", m_npcList.Select(x => x.id));
            RuntimeData.ghostRankingList.AddRange(m_npcList);
        }

        PlayerManager.Instance.IsRacingWithNPC = this.npcToggle.isOn;
        PlayerManager.Instance.IsGhostRacingMode = ghostInfoSelected.activeSelf;
        Debug.LogError($"IsGhostRacingMode: {PlayerManager.Instance.IsGhostRacingMode}");
        if (npcToggle.isOn && m_npcList.Count > 0)
            Debug.Log($"llaksflakshflaksfhlkf");
        _ = mapCamera.gameObject;
        MapControl mapControl = mapbox.GetMapControl();
        Transform pivotCam = mapControl.camPivot;
        Checkpoint[] checkpointsInMap = FindObjectsOfType<Checkpoint>();
        Checkpoint startPoint = null;
        // The loop has no break, so if several checkpoints are start points, the last one found is
        // used.
        for (int i = 0; i < checkpointsInMap.Length; i++)
        {
            if (checkpointsInMap[i].IsStartPoint)
                startPoint = checkpointsInMap[i];
        }
        // Without a start point, the camera animation is skipped and the room is joined at once.
        if (startPoint == null)
        {
            EndEnterRace();
            return;
        }
        
        Transform startTran = startPoint.transform;

        ISequence step1 = new ChangeButtonStatus(btnRace, false);
        ISequence step2 = new FocusCameraToStartPoint(pivotCam, startTran);
        ISequence step3 = new ZoomStartPoint(startTran, mapControl.MapCamera);

        // The steps run in order: race button off, camera pans to the start, then zooms in.
        // EndEnterRace runs when they finish.
        SequenceRunner sr = new SequenceRunner(new ISequence[]{ step1,step2,step3});
        sr.Initialize();
        sr.OnFinish += EndEnterRace;
        sr.Execute();

        // This local function captures roomName and options, so both paths connect with the same
        // settings and show the loading overlay.
        void EndEnterRace()
        {
            RoomManager.QuickConnect(roomName, options, Room.GAME_ROOM);
            loading.SetActive(true);
        }
    }

    async UniTask GetFreeRideInfos()
    {
        Course[] freeRideInfo = await Networking.Api.PlayMode.GetFreeRideMode();
        // A null response becomes an empty list, so InitData always receives a list.
        if (freeRideInfo != null)
        {
            this.freeRideInfos = new List<Course>(freeRideInfo);
        }
        else
        {
            this.freeRideInfos = new List<Course>();
        }
        this.InitData();
    }

    async UniTask GetShareRideInfos()
    {
        Debug.Log("before highlighter");
        // The two requests run one after the other: first the user's own rides, then all rides.
        var srInfoUser = await Networking.Api.PlayMode.GetShareRideUserId(RuntimeData.user.info.userId);
        var shareRideInfo = await Networking.Api.PlayMode.GetShareRideMode();
        // Unity's overloaded equality makes this true once the screen is destroyed, so a screen
        // closed during the awaits is not touched.
        if (this == null) return;
        // SortShareRideSpec runs only when shareRideInfo is not null.
        var shareRideSort = shareRideInfo != null ? SortShareRideSpec(srInfoUser, shareRideInfo) : null;
        // UpdateUI is called after the sort so that hostCount is current.
        UpdateUI();
        if (shareRideInfo != null)
        {
            this.shareRideInfos = shareRideSort;
        }
        else
        {
            this.shareRideInfos = new List<ShareRideCourse>();
        }
        this.ShareRideInitData();
    }

    public async UniTask RefreshShareRideInfos()
    {
        Debug.Log("before highlighter");
        var srInfoUser = await Networking.Api.PlayMode.GetShareRideUserId(RuntimeData.user.info.userId);
        var shareRideInfo = await Networking.Api.PlayMode.GetShareRideMode();
        // The counters are reset after the awaits, just before the sort that recounts them.
        registedCount = 0;
        hostCount = 0;
        var shareRideSort = shareRideInfo != null ? SortShareRideSpec(srInfoUser, shareRideInfo) : null;
        if (shareRideInfo != null)
        {
            this.shareRideInfos = shareRideSort;
        }
        else
        {
            this.shareRideInfos = new List<ShareRideCourse>();
        }
        this.ShareRideRefreshData();
    }

    public void SortFreeRideName(bool up = false)
    {
        SortName sort = new SortName();
        sort.up = up;
        // ride refers to the same list, so freeRideInfos itself is reordered.
        List<Course> ride = this.freeRideInfos;
        ride.Sort(sort);
        SetDataAfterSort(ride);
    }

    public void SortFreeRideTime(bool up = false)
    {
        SortTime sort = new SortTime();
        sort.up = up;
        List<Course> ride = this.freeRideInfos;
        ride.Sort(sort);
        SetDataAfterSort(ride);
    }

    void SetDataAfterSort(List<Course> listSort)
    {
        // The old rows are destroyed and the list is cleared before InitData builds new rows from
        // the sorted list.
        foreach (var item in this.scroll.ListItems)
        {
            Destroy(item.gameObject);
        }
        this.scroll.ListItems.Clear();
        this.InitData(listSort);
    }

    private void CreateOneItemGhost(UIScrollItemBase item)
    {
        UIItemListGhost ghostItem = (UIItemListGhost)item;
        int index = ghostItem.MyIndex;
        // m_bestResultList holds either past race records or ghost infos. Each type is tried in
        // turn, and an item of neither kind is left unset.
        var ghost0 = this.m_bestResultList[index] as GhostData<ResultGame>;

        if (ghost0 != null)
        {
            Debug.Log($"AAAAAAAAAAAAAAAAAAAAAAAAAAA Ghost {RuntimeData.user.info.userId}");
            ghostItem.SetGhostData(ghost0.data);
        }
        else
        {
            var ghost = this.m_bestResultList[index] as GhostData<GhostInfo>;

            if (ghost != null)
            {
                Debug.Log($"AAAAAAAAAAAAAAAAAAAAAAAAAAA Ghost455232323");
                ghostItem.SetGhostData(ghost.data);
            }
        }
    }

    private void OnClickItemGhost(UIScrollItemBase item)
    {
        UIItemListGhost ghostItem = item as UIItemListGhost;
        txtGhostNameSelected.text = ghostItem.Name;
        txtGhostTimeSelected.text = ghostItem.Time;
        avatarGhostSelected.sprite = ghostItem.AvatarSprite;

        // A different item replaces the old selection and shows the panel. Clicking the current
        // item again toggles it, and the panel follows its state.
        if (currentGhostSelectItem != ghostItem)
        {
            this.currentGhostSelectItem?.UnSelect();
            ghostItem.Select();
            ghostInfoSelected.SetActive(true);
        }
        else
        {
            if (!ghostItem.IsSelected)
            {
                ghostItem.Select();
            }
            else
            {
                ghostItem.UnSelect();
            }
            ghostInfoSelected.SetActive(ghostItem.IsSelected);
        }
        currentGhostSelectItem = ghostItem;
        GhostData<ResultGame> ghost = this.currentGhostSelectItem.CurrentData as GhostData<ResultGame>;
        if (ghost != null)
        {
            this.textGhostInfo.text = ghost.name;
        }
        else
        {
            var ghostInfo = this.currentGhostSelectItem?.CurrentData as GhostData<GhostInfo>;

            if (ghostInfo != null)
            {
                this.textGhostInfo.text = ghostInfo.name;
            }
        }
    }

    private void CreateOneItemSharePlayer(UIScrollItemBase item)
    {
        // The participant list is sorted before each row is set, so the row index maps to
        // registration order.
        SortListPlayer();
        UIItemListPlayer playerItem = (UIItemListPlayer)item;
        int index = playerItem.MyIndex;
        playerItem.SetupPlayer(m_sharePlayerList[index].nickname, m_sharePlayerList[index].iconId, m_sharePlayerList[index].iconUrl);

        // The header shows participants against the ride's maximum; for example, 3 riders of 8
        // shows as (3/8).
        txtPlayerCount.text = $"参加予約者一覧 ({m_sharePlayerList.Count}/{RuntimeData.currentFocusShareRide.maxPlayer})";
    }

    private void SortListPlayer()
    {
        SortRegistedTime sortTime = new SortRegistedTime();
        m_sharePlayerList.Sort(sortTime);
        for(int i = 0; i < m_sharePlayerList.Count; i++)
        {
            Debug.Log($"is runnig 1113: {m_sharePlayerList[i].userId.ToString()}");
            // The host's entry gets the host suffix added to its nickname.
            if (m_sharePlayerList[i].userId == RuntimeData.currentFocusShareRide.hostId)
            {
                Debug.Log($"is runnig 111");
                m_sharePlayerList[i].nickname += " (ホスト)";
            }
        }
    }

    private void OnClickItemPlayer(UIScrollItemBase item)
    {
        UIItemListPlayer playerItem = item as UIItemListPlayer;
        txtGhostNameSelected.text = playerItem.NickName;
        avatarGhostSelected.sprite = playerItem.AvatarSprite;
    }

    public void SortShareRideName(bool up = false)
    {
        SortShareName sort = new SortShareName();
        sort.up = up;
        // Sorting through this alias reorders shareRideInfos in place; the rows are then rebuilt.
        List<ShareRideCourse> ride = this.shareRideInfos;
        ride.Sort(sort);
        Debug.Log("sorting based on name 111: " + ride.Count.ToString());
        SetDataAfterSortShareRide(ride);
    }

    public void SortShareRideTime(bool up = false)
    {
        SortShareTime sort = new SortShareTime();
        sort.up = up;
        List<ShareRideCourse> ride = this.shareRideInfos;
        ride.Sort(sort);
        SetDataAfterSortShareRide(ride);
    }

    /// <summary>
    /// Builds the display order in three passes over a copy: hosted rides, then rides found in
    /// srInfoUser, then the rest, each pass keeping server order. For input [A hosted by the user,
    /// B, C] with srInfoUser [C], the result is [A, C, B], with hostCount 1 and registedCount 1. It
    /// also sets isUserRegisted on every ride and adds hosted ids to hostCoursesId.
    /// </summary>
    List<ShareRideCourse> SortShareRideSpec(ShareRideCourse[] srInfoUser, ShareRideCourse[] shareRideInfos)
    {
        List<ShareRideCourse> inputList = new List<ShareRideCourse>(shareRideInfos);
        List<ShareRideCourse> sorted = new List<ShareRideCourse>();
        for (int i = 0; i < inputList.Count; i++)
        {
            if (inputList[i].hostId == RuntimeData.user.info.userId)
            {
                hostCount++;
                Debug.Log("sorting based on spec");
                inputList[i].isUserRegisted = true;
                sorted.Add(inputList[i]);
                RuntimeData.user.info.hostCoursesId.Add(inputList[i].id);
                // After RemoveAt, the next ride slides into index i, so i-- makes the loop check
                // it.
                inputList.RemoveAt(i);
                i--;
            }
        }
        templateScreen.txtHostCount.text = hostCount.ToString();
        for (int i = 0; i < inputList.Count; i++)
        {
            bool removed = false;
            for(int j = 0; j < srInfoUser.Length; j++)
            {
                Debug.Log("list id: " + inputList[i].id.ToString());
                Debug.Log("sr id: " + srInfoUser[j].id.ToString());
                // Each match in srInfoUser adds to registedCount and appends the ride.
                if (inputList[i].id == srInfoUser[j].id)
                {
                    registedCount++;
                    removed = true;
                    inputList[i].isUserRegisted = true;
                    sorted.Add(inputList[i]);
                }
            }
            if(removed)
            {
                inputList.RemoveAt(i);
                i--;
            }
        }
        templateScreen.txtRegistedCount.text = registedCount.ToString();
        // The increment clause leaves i at 0, so each pass takes the first remaining ride and
        // removes it until the list is empty.
        for (int i = 0; i < inputList.Count; i--, i++)
        {
            inputList[i].isUserRegisted = false;
            sorted.Add(inputList[i]);
            inputList.RemoveAt(i);
        }
        Debug.Log("sorting based on spec 111: " + sorted.Count.ToString());
        return sorted;
    }


    void SetDataAfterSortShareRide(List<ShareRideCourse> listSort)
    {
        // This is the same rebuild as SetDataAfterSort, done for share-ride rows.
        foreach (var item in this.scroll.ListItems)
        {
            Destroy(item.gameObject);
        }
        this.scroll.ListItems.Clear();
        this.ShareRideInitData(listSort);
    }

    void CheckRegistedAndHostCount()
    {
        // Shows the registered and hosted counters by activating their parent objects on the
        // template screen.
        templateScreen.txtRegistedCount.transform.parent.gameObject.SetActive(true);
        templateScreen.txtHostCount.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the loading overlay over the map and returns once it has faded in.
    /// </summary>
    public async UniTask ShowQuickLoad()
    {
        bool shown = false;
        // The fade-in callback sets the flag, and the await polls it each frame until it is true.
        StartCoroutine(FadeController.Instance.ScreenFadeIn(loading, 0, () => shown = true));
        await UniTask.WaitUntil(() => shown);
    }

    public System.Collections.IEnumerator HideQuickLoad()
    {
        // Yields until the loading overlay has faded out.
        yield return FadeController.Instance.ScreenFadeOut(loading, true);
    }

    /// <summary>
    /// The course list of the map, hidden while a course's detail panel covers it.
    /// </summary>
    public void ShowMenuShareRide(bool show)
    {
        scroll.gameObject.SetActive(show);
    }
}
