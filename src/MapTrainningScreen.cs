/*
 * Runs the training-course map screen. On enable it closes any earlier room, fetches the training
 * courses that are open at the current time and fills the course scroll. Picking a course
 * downloads its course data into RuntimeData.courseInfo, fills the detail texts and loads that
 * course's ghost records, which are split into a selectable ghost list and an NPC list. Pressing
 * race checks the device connection and the local course video, then joinRoom builds the room
 * options, runs a camera sequence to the start checkpoint if there is one, and quick-connects.
 * When RoomManager reports the room ready, JoinGame stores the garage settings and loads
 * GameScene.
 */
using Coffee.UIExtensions;
using DG.Tweening;
using IW;
using jp.co.galvivio.Application.RoomManagement;
using Mapbox.VectorTile.ExtensionMethods;
using Networking;
using static Networking.Api;
using Newtonsoft.Json;
using RBLib.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MapTrainningScreen : CourseMapScreen
{
    [SerializeField] public GameObject loading;
    [SerializeField] protected Button btnRace;
    [SerializeField] protected Button btnRaceWithGhost;
    /// <summary>
    /// True when the course video file exists at VIDEO_PATH for the current course. LoadTraining
    /// sets it, the race click sets it again, and CheckDownLoad reads it to decide whether to show
    /// the download prompt.
    /// </summary>
    private bool hasDownloadCourse = false;
    
    /// <summary>
    /// Found in OnEnable; joinRoom dereferences it, so an IsCameraMap must exist in the scene
    /// before a race starts.
    /// </summary>
    private IsCameraMap mapCamera;
    
    private void OnEnable()
    {
        // Disconnect runs first, so a room left from an earlier visit is closed and player data is
        // cleared before the ready handler subscribes. OnDisable removes the handler, so repeated
        // enables do not stack calls.
        Disconnect();
        RoomManager.OnGameRoomReady += OnGameRoomReady;
        // The fetch runs without being awaited. The race button stays disabled until LoadTraining
        // finishes for a chosen course.
        GetTrainingInfos().Forget();
        btnRace.interactable = false;
        toggleSortName.isValueChange.AddListener(ToggleNameChange);
        toggleSortTime.isValueChange.AddListener(ToggleTimeChange);
        mapCamera = FindObjectOfType<IsCameraMap>();
    }

    /// <summary>
    /// When the name toggle goes off but the time toggle is on, the list is re-sorted by time, so
    /// the order follows whichever toggle is still on. With neither on, the current order is kept.
    /// </summary>
    private void ToggleNameChange()
    {
        if (toggleSortName.isOn)
        {
            SortTrainingName();
        }
        else if (toggleSortTime.isOn)
        {
            SortTrainingTime();
        }
    }
    
    private void ToggleTimeChange()
    {
        if (toggleSortTime.isOn)
        {
            SortTrainingTime();
        }
        else if (toggleSortName.isOn)
        {
            SortTrainingName();
        }
    }

    private void OnDisable()
    {
        RoomManager.OnGameRoomReady -= OnGameRoomReady;
    }

    private void OnGameRoomReady()
    {
        Debug.Log("CONNECT SERVER SUCCESS!");
        JoinGame().Forget();
    }

    /// <summary>
    /// Waits one second, then sets demo mode when no BLE device is connected. It copies the garage
    /// choices into PlayerManager and PlayerPrefs and saves them. READY is sent on the game room
    /// before GameScene loads.
    /// </summary>
    private async UniTask JoinGame()
    {
        await UniTask.Delay(TimeSpan.FromSeconds(1));
        BLEManager.Instance.IsDemo = BLEManager.Instance.connectedDevices.Count == 0;
        PlayerManager.Instance.IndexAvatarLocal = RuntimeData.user.info.garage.useAvatarId;
        PlayerManager.Instance.IndexBicycleLocal = RuntimeData.user.info.garage.useBicycleId;
        PlayerManager.Instance.BicycleColorLocal = RuntimeData.user.info.garage.bicycleFrameColor;
        PlayerManager.Instance.BikerGender = RuntimeData.user.info.gender;
        PlayerPrefs.SetInt("SELECTED_AVATAR", RuntimeData.user.info.garage.useAvatarId);
        PlayerPrefs.SetInt("SELECTED_BICYCLE", RuntimeData.user.info.garage.useBicycleId);
        PlayerPrefs.SetString("BICYCLE_COLOR", RuntimeData.user.info.garage.bicycleFrameColor);
        PlayerPrefs.Save();
        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString());
        SceneManager.LoadScene("GameScene");
    }

    private void Disconnect()
    {
        RoomManager.Disconnect();
        PlayerManager.Instance.ClearData();
    }

    protected override void Start()
    {
        base.Start();
        scroll.HideAll();
        scrollGhost.HideAll();

        scrollGhost.OnCreateOneItem = CreateOneItemGhost;
        scrollGhost.OnClickOneScrollItem = OnClickItemGhost;
        
        // The local video check is repeated here because the course may have been downloaded after
        // LoadTraining ran. With no connected device, a yes/no popup comes first: only Yes
        // continues to CheckDownLoad, and No leaves the screen unchanged.
        btnRace.onClick.AddListener(() =>
        {
            var fileInfo = File.Exists(string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID));
            hasDownloadCourse = fileInfo;

            if (BLEManager.Instance.connectedDevices == null || BLEManager.Instance.connectedDevices.Count <= 0)
            {
                var yesNoPopup = UIPopupManager.CreatePopupByName<UIPopupBase>("PopupYesNo", "デバイスが接続されていないため、走行できません。ライドスタートしますか？");
                yesNoPopup.SetMessageAlignment(TextAnchor.MiddleLeft);
                yesNoPopup.SetMessageFontSize(yesNoPopup.Message.fontSize - 1);
                yesNoPopup.OnClickYesCB = () =>
                {   
                    CheckDownLoad();
                };
                yesNoPopup.SetTitle("お知らせ");
            }
            else
            {
                CheckDownLoad();
            }
        });
        // Racing with a ghost forces demo mode and skips both the device check and the download
        // check.
        btnRaceWithGhost.onClick.AddListener(() =>
        {
            BLEManager.Instance.IsDemo = true;
            joinRoom();
        });
        // The ghost button starts disabled; LoadBestResultUI enables it once GetGhosts finds at
        // least one record.
        SetActiveRaceWithGhostButton(false);
        textName.text = string.Empty;
    }
    
    /// <summary>
    /// Offers the subscription using the first entry of RuntimeData.subscriptionPlans, so that list
    /// must not be empty.
    /// </summary>
    private void UnlockContent()
    {
        var popup = UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "サブスクリプション購入により、Live映像・全ての動画の閲覧および全てのコースのライドが可能となります。購入しますか？", () =>
        {
            IAPManager.Instance.BuySubscription(RuntimeData.subscriptionPlans[0],
                (string subscriptionId) =>
                {
                });
        });
        popup.SetTitle("課金　¥ 1,000円/月（サブスク）");
    }
    
    /// <summary>
    /// Without a local video, Yes starts a non-demo ride straight away and No opens the download
    /// screen instead of racing. With the video present it goes directly to joinRoom.
    /// </summary>
    private void CheckDownLoad()
    {
        if (!hasDownloadCourse)
        {
            var yesNoPopup = UIPopupManager.CreatePopupByName<UIPopupBase>("PopupYesNo", "コースのデータをダウンロードしておくと、ライド中の景色がきれいになります。") as UIPopupYesNo;
            yesNoPopup.SetMessageAlignment(TextAnchor.MiddleLeft);

            yesNoPopup.OnClickYesCB = () =>
            {
                BLEManager.Instance.IsDemo = false;
                joinRoom();
            };
            yesNoPopup.OnClickNoCB = () =>
            {
                ShowDownloadScreen();
            };
            yesNoPopup.SetTitle("お知らせ");
            yesNoPopup.SetTextButtonYes("ライドスタート");
            yesNoPopup.SetTextButtonNo("ダウンロード");
        }
        else
        {
            BLEManager.Instance.IsDemo = false;
            joinRoom();
        }
    }

    /// <summary>
    /// Collects the places whose courseId, as a string, equals the current course ID. Coordinates
    /// are parsed with the invariant culture, so a dot decimal parses whatever the device locale
    /// is; a malformed string throws FormatException. If nothing matches, the result is an empty
    /// list.
    /// </summary>
    List<FamousPlaceInfo> GetFamous()
    {
        List<FamousPlaceInfo> temp = new List<FamousPlaceInfo>();
        foreach (PlaceInCourse place in RuntimeData.listPlaces.data)
        {
            if (place.courseId.ToString() == RuntimeData.courseInfo.ID)
            {
                FamousPlaceInfo newInfo = new FamousPlaceInfo();
                newInfo.Name = place.name;
                newInfo.Description = place.description;
                newInfo.Longitude = float.Parse(place.longitude, System.Globalization.CultureInfo.InvariantCulture);
                newInfo.Latitude = float.Parse(place.latitude, System.Globalization.CultureInfo.InvariantCulture);
                newInfo.Altitude = float.Parse(place.altitude, System.Globalization.CultureInfo.InvariantCulture);
                newInfo.VideoTime = place.videoTime;
                temp.Add(newInfo);
            }
        }

        return temp;
    }

    private void joinRoom()
    {
        // The current course info is written as JSON to VIDEO_DATA_PATH before any connection is
        // made.
        FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID), JsonConvert.SerializeObject(RuntimeData.courseInfo));
        // For example, course ID "12" gives the room name "TRAINING_12".
        string roomName = "TRAINING_" + RuntimeData.courseInfo.ID;
        Debug.Log(RuntimeData.user.info.nickname);
        Debug.Log(RuntimeData.user.info.userId);
        // Type 0 is the value Menu.EndGame checks to choose its mode-based leave path.
        RuntimeData.user.type = 0;
        var options = new Dictionary<string, object>()
        {
            { "name", RuntimeData.user.info.nickname },
            { "userId", RuntimeData.user.info.userId }
        };
        // xu ly sound o day
        SoundManager.Instance.listIndexSound = RuntimeData.courseInfo.listIdSound;
        SoundManager.Instance.PlayRandom();

        // ghostRankingList is rebuilt on every join: it holds the selected ghost, if any, followed
        // by the NPCs.
        RuntimeData.ghostRankingList.Clear();
        // A ghost is used only while the selected-ghost panel is visible. A user result sets
        // recordId, clears isProRacing and fills RuntimeData.GhostInfo. A pro ghost sets ghostId
        // and isProRacing.
        if (ghostInfoSelected.activeSelf)
        {
            var resultGhostInfo = currentGhostSelectItem?.CurrentData as GhostData<ResultGame>;
            if (resultGhostInfo != null)
            {
                RuntimeData.GhostInfo = resultGhostInfo.data;
                RuntimeData.isProRacing = false;
                options.Add("recordId", resultGhostInfo.id);
                RuntimeData.ghostRankingList.Add(  new GhostInfo() { id = resultGhostInfo.id, time = (int)resultGhostInfo.data.time, name = resultGhostInfo.name });
            }
            else
            {
                var ghostInfo = currentGhostSelectItem?.CurrentData as GhostData<GhostInfo>;
                if (ghostInfo != null)
                {
                    RuntimeData.isProRacing = true;
                    options.Add("ghostId", ghostInfo.id);
                    RuntimeData.ghostRankingList.Add( new GhostInfo() { id = ghostInfo.id , time = ghostInfo.data.time, name = ghostInfo.name });
                }
            }
        }
        // The npc option carries only the ids of m_npcList, while the ranking list receives the
        // full entries.
        if (npcToggle.isOn && m_npcList.Count > 0)
        {
            options.Add("npc", m_npcList.Select(x => x.id));
            RuntimeData.ghostRankingList.AddRange(m_npcList);
        }
        options.Add("clientType", "PLAYER");
        PlayerManager.Instance.IsRacingWithNPC = npcToggle.isOn;
        PlayerManager.Instance.IsGhostRacingMode = ghostInfoSelected.activeSelf;

        Debug.LogError("IsGhostRacingMode: " + PlayerManager.Instance.IsGhostRacingMode);

        GameObject _camera = mapCamera.gameObject;
        
        var mapControl = mapbox.GetMapControl();

        Transform _camPivot = mapControl.camPivot;

        // Scans every Checkpoint in the scene; if several are start points, the last one found is
        // used.
        Checkpoint[] checkpoints = FindObjectsOfType<Checkpoint>();
        Checkpoint cpStartPoint = null;
        for (int i = 0; i < checkpoints.Length; i++)
        {
            if (checkpoints[i].IsStartPoint)
            {
                cpStartPoint = checkpoints[i];
            }
        }

        // Without a start point it connects at once. Otherwise the runner disables the race
        // button, moves the camera pivot and zooms on the start, and OnFinish then connects.
        if (cpStartPoint == null)
        {
            roomRacingHandler();
        }
        else
        {
            Transform startPoint = cpStartPoint.transform;
            ISequence changeBtnStatus = new ChangeButtonStatus(btnRace, false);
            ISequence focusCamera = new FocusCameraToStartPoint(_camPivot, startPoint);
            ISequence zoomStartPoint = new ZoomStartPoint(startPoint, mapControl.MapCamera);

            SequenceRunner runner =
                new SequenceRunner(new ISequence[] { changeBtnStatus, focusCamera, zoomStartPoint });
            runner.Initialize();
            runner.OnFinish += () => roomRacingHandler();
            runner.Execute();
        }

        // This local function captures roomName and options. It shows the loading overlay only
        // once the connection attempt starts.
        void roomRacingHandler()
        {
            RoomManager.QuickConnect(roomName, options, Room.GAME_ROOM);
            loading.SetActive(true);
        }
    }

    /// <summary>
    /// Users without premium may open only courses whose list item name contains the marker text;
    /// any other course shows the subscription offer and returns without loading. The race button
    /// stays disabled until LoadTraining completes.
    /// </summary>
    protected override void OnClickItem(int index)
    {
        if (!RuntimeData.isPremium)
        {
            if (!(scroll.ListItems[index] as UIItemListCourse).CourseName.Contains("無料"))
            {
                UnlockContent();
                return;
            }
        }

        btnRace.interactable = false;
        btnDownload.interactable = true;
        LoadTraining(index).Forget();
    }

    /// <summary>
    /// The video check uses the list entry's id. courseInfo is replaced by the downloaded map data,
    /// then its name, overview, ID (as a string), sounds, stream and resolutions are overwritten
    /// from the list entry.
    /// </summary>
    protected override async UniTask LoadTraining(int index)
    {
        var fileInfo = File.Exists(string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, trainingsInfos[index].id));
        hasDownloadCourse = fileInfo;

        RuntimeData.courseInfo = await DownloadCourseInfo(trainingsInfos[index].mapUrl);
        Debug.LogError(JsonConvert.SerializeObject(RuntimeData.courseInfo));

        RuntimeData.courseInfo.Name = trainingsInfos[index].name;
        textName.text = trainingsInfos[index].name;
        textContent.text = trainingsInfos[index].overview;
        RuntimeData.courseInfo.Overview = trainingsInfos[index].overview;
        RuntimeData.courseInfo.ID = trainingsInfos[index].id.ToString();
        if (SoundManager.ENABLE_FEATURE)
        {
            RuntimeData.courseInfo.listIdSound = trainingsInfos[index].musicId.ToList();
        }
        Debug.LogError("RuntimeData.courseInfo.ID: " + RuntimeData.courseInfo.ID);
        textNumberPlayer.text = trainingsInfos[index].joinNumber.ToString();
        textVideoTime.text = MyUtils.ConvertSecoundToTime(trainingsInfos[index].videoTime, true);
        string txt = "";
        // totalDistance is divided by 1000 and formatted with N2, giving two decimals with the
        // current culture's separators.
        txt = (trainingsInfos[index].totalDistance / 1000).ToString("N2");
        textDistance.text = txt == "" ? "0" : txt;

        txt = trainingsInfos[index].slopeAverage.ToString();
        // Positive slopes get an explicit plus sign: 3 becomes "+3", while -2 and 0 stay as they
        // are. The maximum slope below follows the same rule.
        if (trainingsInfos[index].slopeAverage > 0)
        {
            txt = "+" + txt;
        }
        textSlope.text = txt == "" ? "0" : txt;

        txt = trainingsInfos[index].slopeMax.ToString();
        if (trainingsInfos[index].slopeMax > 0)
        {
            txt = "+" + txt;
        }
        textSlopeMax.text = txt == "" ? "0" : txt;

        RuntimeData.courseInfo.StreamVideo = trainingsInfos[index].streamVideo;
        Debug.Log(RuntimeData.courseInfo.PlaceList.Count);
        // A null resolutions array becomes an empty list, so listResolution is never null.
        RuntimeData.courseInfo.listResolution = trainingsInfos[index].resolutions != null ? trainingsInfos[index].resolutions.ToList() : new List<Resolution>();
        
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }
        
        // The ghost selection is cleared so a ghost of the previous course cannot be raced. The
        // new course's ghosts then load without being awaited.
        currentGhostSelectItem?.UnSelect();
        currentGhostSelectItem = null;
        ghostInfoSelected?.SetActive(false);
        GetGhosts(trainingsInfos[index].id).Forget();

        selectedLogo = scroll.ListItems[index];
        selectedLogo.Select();
        
        
        // Only one map implementation is notified, chosen by AppConfig.USE_MAP_BOX.
        if (AppConfig.USE_MAP_BOX)
        {
            mapbox.OnCreateDataVideoSuccess();
        }
        else
        {
            map.OnCreateDataVideoSuccess();
        }

        // Reached only after the course download completes, so racing cannot start with stale
        // course data.
        btnRace.interactable = true;
    }

    /// <summary>
    /// Called for each ghost scroll item. MyIndex indexes m_bestResultList, whose entries are
    /// either user results or pro ghosts, tried in that order.
    /// </summary>
    private void CreateOneItemGhost(UIScrollItemBase item)
    {
        UIItemListGhost itemList = (UIItemListGhost)item;
        int i = itemList.MyIndex;
        var resultGhostInfo = m_bestResultList[i] as GhostData<ResultGame>;
        if (resultGhostInfo != null)
        {
            itemList.SetGhostData(resultGhostInfo.data);
        }
        else
        {
            var dataPlayFastestCourseDetail = m_bestResultList[i] as GhostData<GhostInfo>;
            if (dataPlayFastestCourseDetail != null)
            {
                itemList.SetGhostData(dataPlayFastestCourseDetail.data);
            }
        }
    }

    /// <summary>
    /// Clicking a different item moves the selection to it, and clicking the same item toggles it.
    /// The panel's visibility follows the selection, and joinRoom reads that visibility to decide
    /// whether to race a ghost. The name is also stored under PlayerPrefs "nameGhost".
    /// </summary>
    private void OnClickItemGhost(UIScrollItemBase item)
    {
        var ghostItem = item as UIItemListGhost;
        PlayerPrefs.SetString("nameGhost", ghostItem.Name);

        txtGhostNameSelected.text = ghostItem.Name;
        txtGhostTimeSelected.text = ghostItem.Time;
        avatarGhostSelected.sprite = ghostItem.AvatarSprite;

        if (currentGhostSelectItem != ghostItem)
        {
            currentGhostSelectItem?.UnSelect();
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

        var resultGhostInfo = ghostItem.CurrentData as GhostData<ResultGame>;
        if (resultGhostInfo != null)
        {
            textGhostInfo.text = resultGhostInfo.name;
        }
        else
        {
            var dataPlayFastestCourseDetail = ghostItem.CurrentData as GhostData<GhostInfo>;
            if (dataPlayFastestCourseDetail != null)
            {
                textGhostInfo.text = dataPlayFastestCourseDetail.name;
            }
        }
    }

    /// <summary>
    /// Child 0 must have an Image and child 1 a Text; both are tinted blue when enabled and grey
    /// when disabled.
    /// </summary>
    private void SetActiveRaceWithGhostButton(bool isInteractable)
    {
        btnRaceWithGhost.interactable = isInteractable;
        Color colorTmp = isInteractable ? OnlineMapsUtils.HexToColor("00A1FF") : OnlineMapsUtils.HexToColor("797979");
        btnRaceWithGhost.transform.GetChild(0).GetComponent<Image>().color = colorTmp;
        btnRaceWithGhost.transform.GetChild(1).GetComponent<Text>().color = colorTmp;
    }

    /// <summary>
    /// Keeps courses whose startDate is at or before now and whose endDate is at or after now, both
    /// bounds inclusive, parsed in the current culture. For users without premium, the
    /// FREE_COURSE_ID course is moved to the front. A null response gives an empty list, and the
    /// scroll is filled in either case.
    /// </summary>
    private async UniTask GetTrainingInfos()
    {
        // The list's page size is the course count, fetched first as the event and race lists do.
        await FindObjectOfType<InitData>().GetCourseCount();
        var data = await PlayMode.GetTrainingMode();
        if (data != null)
        {
            trainingsInfos = new List<Course>();
            for (int i = 0; i < data.Length; i++)
            {
                if (DateTime.Compare(DateTime.Parse(data[i].startDate), System.DateTime.Now) <= 0 &&
                    DateTime.Compare(System.DateTime.Now, DateTime.Parse(data[i].endDate)) <= 0)
                {
                    trainingsInfos.Add(data[i]);
                }
            }

            if (!RuntimeData.isPremium)
            {
                var freeCourse = trainingsInfos.FirstOrDefault(x => x.id == FREE_COURSE_ID);
                if (freeCourse != null)
                {
                    trainingsInfos.Remove(freeCourse);
                    trainingsInfos.Insert(0, freeCourse);
                }
            }
        }
        else
        {
            trainingsInfos = new List<Course>();
        }

        TrainingInitData();
    }

    private void TrainingInitData()
    {
        Debug.Log("TrainingInitData");
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }

        // Only the count matters here: each course gets one empty ItemDataBase, so scroll item i
        // corresponds to trainingsInfos[i].
        var listDataTmp = trainingsInfos.Select(x => new ItemDataBase {}).ToList();
        scroll.Initialize(listDataTmp);
    }

    private void TrainingInitData(List<Course> datasTraining)
    {
        var listDataTmp = datasTraining.Select(x => new ItemDataBase {}).ToList();
        scroll.Initialize(listDataTmp);
    }

    /// <summary>
    /// The user best results and the pro ghosts are requested in parallel, and the lists are built
    /// after both finish.
    /// </summary>
    private async UniTask GetGhosts(int courseId)
    {
        ResultGame[] userGhost = null;
        GhostInfo[] ghostPro = null;

        async UniTask LoadUserGhost()
        {
            var results = await Courses.GetTraningBestResults(courseId);
            userGhost = results;
        }

        async UniTask LoadProGhost()
        {
            var results = await Courses.GetGhost(courseId);
            ghostPro = results;
        }
        
        await UniTask.WhenAll(LoadUserGhost(), LoadProGhost());
        
        m_bestResultList.Clear();
        // take is 4 if the current user's own result appears anywhere in the response, otherwise
        // 3. With 10 results including the user's, entries 1–4 become ghosts and 5–7 become NPCs;
        // without it, 1–3 are ghosts and 4–6 are NPCs. Take runs before OrderBy, so the first
        // entries in response order are picked and only then sorted by time.
        int take = userGhost.FirstOrDefault(x => x.userId == RuntimeData.user.info.userId) != null ? 4 : 3;
        m_bestResultList.AddRange(userGhost.Take(take).OrderBy(x => x.time).Select(x => new GhostData<ResultGame>(x.id, x, x.playerName)));
        // Pro ghosts are appended after the user results in response order.
        m_bestResultList.AddRange(ghostPro.Select(x => new GhostData<GhostInfo>(x.id, x, x.displayName)));

        m_npcList.Clear();
        m_npcList.AddRange(userGhost.Skip(take).Take(3).Select(x => new GhostInfo() { id = x.id, name = x.playerName, time = (int)x.time }));
        Debug.Log("npc_list: " + JsonConvert.SerializeObject(m_npcList));
        
        LoadBestResultUI();
    }

    public void LoadBestResultUI()
    {
        SetActiveRaceWithGhostButton(m_bestResultList.Count > 0);
        scrollGhost.Initialize(m_bestResultList);
    }

    /// <summary>
    /// listSort is the same list object as trainingsInfos, so sorting reorders the field itself.
    /// This keeps the indices used by OnClickItem and LoadTraining matching the rebuilt scroll.
    /// </summary>
    private void SortTrainingName()
    {
        SortName sortName = new SortName();
        List<Course> listSort = trainingsInfos;
        listSort.Sort(sortName);
        SetDataAfterSort(listSort);
    }

    /// <summary>
    /// The up flag is passed to the comparer; the parameterless overload keeps the comparer's
    /// default.
    /// </summary>
    public void SortTrainingName(bool up)
    {
        SortName sortName = new SortName();
        sortName.up = up;
        List<Course> listSort = trainingsInfos;
        listSort.Sort(sortName);
        SetDataAfterSort(listSort);
    }

    private void SortTrainingTime()
    {
        SortTime sortTime = new SortTime();
        List<Course> listSort = trainingsInfos;
        listSort.Sort(sortTime);
        SetDataAfterSort(listSort);
    }

    public void SortTrainingTime(bool up)
    {
        SortTime sortTime = new SortTime();
        sortTime.up = up;
        List<Course> listSort = trainingsInfos;
        listSort.Sort(sortTime);
        SetDataAfterSort(listSort);
    }

    /// <summary>
    /// Every existing item object is destroyed and the list cleared before reinitializing, so the
    /// scroll is rebuilt from scratch for the new order.
    /// </summary>
    void SetDataAfterSort(List<Course> ListSort)
    {
        foreach (var item in scroll.ListItems)
        {
            Destroy(item.gameObject);
        }

        scroll.ListItems.Clear();
        TrainingInitData(ListSort);
    }

    /// <summary>
    /// Shows the loading overlay over the map and returns once it has faded in.
    /// </summary>
    public async UniTask ShowQuickLoad()
    {
        // The coroutine's completion callback sets the flag, and the await polls it until the
        // fade-in has finished.
        bool shown = false;
        StartCoroutine(FadeController.Instance.ScreenFadeIn(loading, 0, () => shown = true));
        await UniTask.WaitUntil(() => shown);
    }

    public System.Collections.IEnumerator HideQuickLoad()
    {
        yield return FadeController.Instance.ScreenFadeOut(loading, true);
    }

    /// <summary>
    /// The course list of the map, hidden while a course's detail panel covers it.
    /// </summary>
    public void ShowMenuTraining(bool show)
    {
        scroll.gameObject.SetActive(show);
    }
}
