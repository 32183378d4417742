/*
 * Runs the training course detail screen. It fills the course text from a Course and lists up to
 * ten player records: three fixed top slots plus instantiated rows. It also feeds a ghost list
 * into a scroll view and switches between overview, intro, record and ghost panels with fades. The
 * race button checks for downloaded video files and a BLE device, then CheckDownLoad (and
 * VideoModeSelect when two video modes exist) chooses the video source before joinRoom builds the
 * room options, animates the map camera to the start checkpoint and connects. The loadedRecord and
 * loadedGhost counters, reset by ClearRecord, track avatar loads so CheckPlayerInfoDownload can
 * hide the controller's quick-load overlay. InitCourseDetail should run before LoadListGhost,
 * since it sets the priority ghost id that LoadListGhost reads.
 */
using System;
using System.Collections.Generic;
using jp.co.galvivio.Application.RoomManagement;
using static Networking.Api;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UniRx.Async;
using System.Linq;
using UnityEngine.Events;
using Zenject;

/// <summary>
/// MonoBehaviour for the detail screen; nearly all references are set in the Inspector, while the
/// rank resolver is injected by Zenject and the notification detector is looked up in Start.
/// </summary>
public class TrainingCourseDetail : MonoBehaviour
{
    /// <summary>
    /// NotificationDetection
    /// </summary>
    [SerializeField]
    protected NotificationDetection notificationDetection;
    /// <summary>
    /// downloadScreen
    /// </summary>
    [SerializeField]
    protected DownloadScreen downloadScreen;
    /// <summary>
    /// downloadScreenPrefab
    /// </summary>
    [SerializeField]
    protected DownloadScreen downloadScreenPrefab;
    /// <summary>
    /// Course overview
    /// </summary>
    [SerializeField]
    private GameObject courseOverview;
    /// <summary>
    /// Course right panel
    /// </summary>
    [SerializeField]
    private GameObject courseRightPanel;
    /// <summary>
    /// Course map panel
    /// </summary>
    [SerializeField]
    private GameObject mapPanel;
    /// <summary>
    /// GhostのPanel
    /// </summary>
    [SerializeField]
    private GameObject ghostPanel;
    /// <summary>
    /// OnEnable sets its vertical position to 1, which scrolls the ghost list back to the top each
    /// time the screen opens.
    /// </summary>
    [SerializeField]
    private ScrollRect scrollGhost;
    [Header("Text")]
    /// <summary>
    /// Course name
    /// </summary>
    [SerializeField]
    public Text courseName;
    /// <summary>
    /// Course time
    /// </summary>
    [SerializeField]
    public Text courseTime;
    /// <summary>
    /// Course slope
    /// </summary>
    [SerializeField]
    public Text courseSlope;
    /// <summary>
    /// Course distance
    /// </summary>
    [SerializeField]
    public Text courseDistance;
    /// <summary>
    /// Course description
    /// </summary>
    [SerializeField]
    public Text courseDescription;
    /// <summary>
    /// courseDescriptionDetail
    /// </summary>
    [SerializeField]
    public GameObject courseDescriptionDetail;
    [Header("Button")]
    /// <summary>
    /// Button back
    /// </summary>
    [SerializeField]
    private Button buttonBack;
    /// <summary>
    /// Ghost button
    /// </summary>
    [SerializeField]
    private Button buttonGhost;
    /// <summary>
    /// Overview button
    /// </summary>
    [SerializeField]
    private Button buttonOverview;
    /// <summary>
    /// Introduce button
    /// </summary>
    [SerializeField]
    private Button buttonIntro;
    /// <summary>
    /// Record button
    /// </summary>
    [SerializeField]
    private Button buttonRecord;
    /// <summary>
    /// Overview mark
    /// </summary>
    [SerializeField]
    private GameObject markOverview;
    /// <summary>
    /// Intro mark
    /// </summary>
    [SerializeField]
    private GameObject markIntro;
    /// <summary>
    /// Record mark
    /// </summary>
    [SerializeField]
    private GameObject markRecord;
    /// <summary>
    /// 「ダウンロード」ボタン
    /// </summary>
    [SerializeField]
    private Button btnDownload;
    /// <summary>
    /// 「レース」ボタン
    /// </summary>
    [SerializeField]
    private Button btnRace;
    [Header("Record")]
    /// <summary>
    /// recordPanel
    /// </summary>
    [SerializeField]
    private GameObject recordPanel;
    /// <summary>
    /// list top 3
    /// </summary>
    [SerializeField]
    private UIItemListGhost[] listTop3;
    /// <summary>
    /// top3Panel
    /// </summary>
    [SerializeField]
    private GameObject top3Panel;
    /// <summary>
    /// overTop3Content
    /// </summary>
    [SerializeField]
    private GameObject overTop3Content;
    /// <summary>
    /// listRecordPrefab
    /// </summary>
    [SerializeField]
    private UIItemListGhost listRecordPrefab;
    [Header("Other")]
    /// <summary>
    /// loading
    /// </summary>
    [SerializeField]
    private GameObject loading;
    /// <summary>
    /// OnEnable resets it to its default; in joinRoom its isOn decides whether the controller's
    /// NPCs join the race.
    /// </summary>
    [SerializeField]
    protected OnOffToggle npcToggle;
    /// <summary>
    /// Controller for racing
    /// </summary>
    [SerializeField]
    private MapTrainningScreen trainingController;
    /// <summary>
    /// Virtual list for ghost entries; Start wires CreateOneItemGhost for building rows and
    /// OnClickItemGhost for clicks.
    /// </summary>
    [SerializeField] public UIScrollBase scrollPlayerGhost;
    /// <summary>
    /// Player profile panel that a record click opens; OnClickRecordItem rebinds its back button
    /// each time.
    /// </summary>
    [SerializeField] public PlayerInforSR PlayerInforSr;
    [SerializeField] public GameObject main;
    [SerializeField] private Toggle toggleFavorite;

    /// <summary>
    /// Replaced by InitRecord; its indices match the listTop3 slots, the click index and the record
    /// count used by CheckPlayerInfoDownload.
    /// </summary>
    [SerializeField] public List<ItemDataBase> listRecord = new List<ItemDataBase>();
    /// <summary>
    /// Overwritten in OnEnable with the list held by trainingController; LoadListGhost reorders it
    /// and CreateOneItemGhost reads entries by item index.
    /// </summary>
    protected List<ItemDataBase> m_bestResultList = new List<ItemDataBase>();

    /// <summary>
    /// Taken from the course in InitCourseDetail; null means no priority ghost, otherwise that
    /// ghost is moved to the front and gets the VIP star.
    /// </summary>
    private int? GhostPriorityId;

    private IsCameraMap mapCamera;

    /// <summary>
    /// ゴースト（テクニックでのゴースト）を選択したか
    /// </summary>
    public bool ghostInfoSelected = false;

    /// <summary>
    /// コースをダウンロードしたかを取得する
    /// </summary>
    private bool hasDownloadCourse = false;

    /// <summary>
    /// ゴーストを選択していないときのステータス
    /// </summary>
    [SerializeField]
    private Text statusText;

    /// <summary>
    /// ゴーストを選択しているとき ゴーストの名前&時間を表示
    /// </summary>
    [SerializeField]
    private GameObject chosenGhost;

    [SerializeField] private Text ghostName;
    [SerializeField] private Text ghostTime;

    [SerializeField] private GameObject mapTN;
    
    /// <summary>
    /// ポップアップの「いいえ」ボタンの色
    /// </summary>
    [SerializeField]
    protected Color popupBtnNoColor;

    /// <summary>
    /// Turns a RankId into a rank sprite; a missing rank or RankId 0 gets no sprite in InitRecord.
    /// </summary>
    [Inject] private readonly UserRankLevelResolver userRankLevelResolver;

    /// <summary>
    /// Counts record avatar loads that have finished; compared against at most ten records in
    /// CheckPlayerInfoDownload and reset by ClearRecord.
    /// </summary>
    private int loadedRecord = 0;
    /// <summary>
    /// Counts ghost rows whose data load finished; compared against the full ghost list length.
    /// </summary>
    private int loadedGhost = 0;

    /// <summary>
    /// ゴーストリストをロードする
    /// </summary>
    public void LoadListGhost()
    {
        // With a priority id set, finds the first ResultGame ghost whose id matches and swaps it
        // with entry 0. For example [A, B, C] with C matching becomes [C, B, A]; B keeps its
        // place.
        if (GhostPriorityId.HasValue)
        {
            for (int i = 0; i < m_bestResultList.Count; i++)
            {
                // The "as" cast gives null for any entry that is not a GhostData<ResultGame>; such
                // entries are passed over.
                var ghostData = m_bestResultList[i] as GhostData<ResultGame>;
                if (ghostData != null && ghostData.id == GhostPriorityId)
                {
                    // The priority ghost is already first, so there is nothing to swap.
                    if (i == 0)
                        break;

                    var firstData = m_bestResultList[0];
                    m_bestResultList[0] = ghostData;
                    m_bestResultList[i] = firstData;
                    break;
                }
            }
        }

        // Hands the list to the scroll view, which builds each visible row through
        // CreateOneItemGhost.
        scrollPlayerGhost.Initialize(m_bestResultList, null, 0f);
    }

    /// <summary>
    /// 記録リストをロードする
    /// </summary>
    /// <param name="listBestRecord">記録リスト</param>  
    public async void InitRecord(List<ItemDataBase> listBestRecord)
    {
        Debug.Log("init record here 1");
        // Keeps a reference to the caller's list rather than a copy, so ClearRecord later empties
        // that same list object.
        listRecord = listBestRecord;
        Debug.Log("init record here 2: " + listRecord.Count);
        // Fills the fixed top slots: entry i goes into slot i. An entry that is not
        // GhostData<PlayerRecord> leaves its slot as ClearRecord left it, which is hidden.
        for (int i = 0; i < listRecord.Count; i++)
        {
            Debug.Log("init record here 3");
            var data = listRecord[i] as GhostData<PlayerRecord>;
            if (data != null)
            {
                Debug.Log("init record here 4");
                listTop3[i].SetData(listRecord[i], i);
                // Each avatar load that finishes raises loadedRecord. The quick-load overlay hides
                // only once this count equals the shown records (at most ten), so a skipped entry
                // keeps the two from ever matching.
                listTop3[i].SetGhostData(data.data, () =>
                {
                    loadedRecord++;
                    CheckPlayerInfoDownload();
                } );
                listTop3[i].gameObject.SetActive(true);
                listTop3[i].OnClickItem = OnClickRecordItem;
                listTop3[i].gameObject.AddComponent<ButtonClick>();
                // No sprite when the player has no rank object or its RankId is 0; otherwise the
                // resolver supplies one.
                listTop3[i].SetRankSprite(data.data.player.rankPlayer == null || data.data.player.rankPlayer.RankId == 0
                    ? null
                    : userRankLevelResolver.GetRankSprite(data.data.player.rankPlayer.RankId));
            }

            // Stops after index 2, so only slots 0 to 2 are ever used here.
            if (i == 2)
                break;
        }

        // Records from index 3 on get a new prefab row under overTop3Content instead of a fixed
        // slot.
        if (listRecord.Count > 3)
        {
            for (int i = 3; i < listRecord.Count; i++)
            {
                var data = listRecord[i] as GhostData<PlayerRecord>;

                if (data != null)
                {
                    var item = Instantiate(listRecordPrefab, overTop3Content.transform);
                    item.SetGhostData(data.data, () =>
                    {
                        loadedRecord++;
                        CheckPlayerInfoDownload();
                    } );
                    // Shows a one-based place number: the entry at index 3 is shown as 4.
                    item.SetNumberText(i + 1);
                    item.SetRankSprite(data.data.player.rankPlayer == null || data.data.player.rankPlayer.RankId == 0
                        ? null
                        : userRankLevelResolver.GetRankSprite(data.data.player.rankPlayer.RankId));
                }

                // Returns after index 9, so at most ten records are shown (three fixed plus seven
                // rows), matching Math.Min(listRecord.Count, 10) in CheckPlayerInfoDownload.
                if ((i + 1) == 10)
                    return;
            }
        }
    }

    /// <summary>
    /// index comes from the top slot that was clicked, since InitRecord passes i to SetData and
    /// sets this method as the slot's click handler.
    /// </summary>
    private void OnClickRecordItem(int index)
    {
        Debug.Log(string.Format("Click Item {0}", index));
        
        // Shows both loading indicators first; GetPlayerInfor turns them off after the profile
        // arrives.
        trainingController.loading.SetActive(true);
        
        StartCoroutine(FadeController.Instance.ScreenFadeIn(loading));
        // Clears old listeners before adding one, so repeated clicks leave a single back
        // transition to main.
        PlayerInforSr.btnBack.onClick.RemoveAllListeners();
        PlayerInforSr.btnBack.onClick.AddListener((() =>
        {
            StartCoroutine(FadeController.Instance.ScreenTransit(PlayerInforSr.gameObject, main));
        }));

        // -1 marks an entry of no known type; in that case no profile request is made.
        int hostId = -1;
        if (listRecord[index] is GhostData<PlayerRecord> _playerRecord)
        {
            hostId = _playerRecord.data.userId;
        }
        else if (listRecord[index] is GhostData<GhostInfo> ghostInfo)
        {
            hostId = ghostInfo.data.id;
        }
        else if (listRecord[index] is GhostData<PlayerRecord> _playerRecord2)
        {
            hostId = _playerRecord2.data.userId;
        }

        if (hostId != -1)
        {
            // Started with Forget, so the avatar below is set without waiting for the server
            // reply.
            GetPlayerInfor(hostId).Forget();
        }

        // Reuses the sprite already loaded into the top slot instead of downloading the avatar
        // again.
        PlayerInforSr.SetImageAvatar(listTop3[index].AvatarSprite);
    }

    /// <summary>
    /// Awaits the player lookup, switches main to the profile panel and fills it. It then waits 0.2
    /// seconds before fading out the loading overlay and hiding the controller's loading object.
    /// </summary>
    private async UniTask GetPlayerInfor(int hostId)
    {
        UserInfo infor = await User.SearchPlayerById(hostId);
        StartCoroutine(FadeController.Instance.ScreenTransit(main, PlayerInforSr.gameObject));
        PlayerInforSr.SetInforPlayer(infor);
        await UniTask.Delay(TimeSpan.FromSeconds(0.2));
        StartCoroutine(FadeController.Instance.ScreenFadeOut(loading));
        trainingController.loading.SetActive(false);
    }

    /// <summary>
    /// init course detail
    /// </summary>
    /// <param name="trainingCourse">selected course</param>
    public void InitCourseDetail(Course trainingCourse)
    {
        courseName.text = trainingCourse.name;
        // The ?. skips the refresh when the name's parent has no TextScrollerController; otherwise
        // the scroller updates for the new name.
        courseName.transform.parent.GetComponent<TextScrollerController>()?.UpdateText();
        courseTime.text = trainingCourse.videoTime.ConvertSecoundToTime();
        string slopeType = trainingCourse.slopeType;
        
        // Known slope codes become Japanese display labels; any other value is shown unchanged.
        switch (slopeType)
        {
            case "LOOSE":
                slopeType = "緩い";
                break;
            case "AVERAGE":
                slopeType = "平坦";
                break;
            case "SLOPE":
                slopeType = "厳しい";
                break;
        }
        
        courseSlope.text = slopeType;
        courseDistance.text = trainingCourse.totalDistance.FormatCourseLength();
        courseDescription.text = trainingCourse.overview;
        
        // Listeners are removed before isOn is set, so setting the stored state does not call
        // OnChangeFavorite or send a favorite request; the handler is added back afterwards.
        toggleFavorite.onValueChanged.RemoveAllListeners();
        toggleFavorite.isOn = trainingCourse.isFavorite;
        toggleFavorite.onValueChanged.AddListener(OnChangeFavorite);

        // LoadListGhost and CreateOneItemGhost read this, so the course must be set before the
        // ghost list loads.
        GhostPriorityId = trainingCourse.ghostPriorityId;
    }

    /// <summary>
    /// init course detail screen
    /// </summary>
    private void Start()
    {
        // Looked up at runtime, replacing any Inspector value; ShowDownloadScreen later gives it
        // the download screen it creates.
        notificationDetection = FindObjectOfType<NotificationDetection>();

        buttonBack.onClick.AddListener(DisableDetailPanel);
        buttonOverview.onClick.AddListener(OnButtonOverviewClick);
        buttonIntro.onClick.AddListener(OnButtonIntroClick);
        buttonRecord.onClick.AddListener(OnButtonRecordClick);
        buttonGhost.onClick.AddListener(OnButtonGhostClick);
        btnDownload.onClick.AddListener(ShowDownloadScreen);
        // Race handler: hides the map thumbnail, creates the video folder if missing so GetFiles
        // has a directory to read, and collects file names without extensions.
        btnRace.onClick.AddListener(() =>
        {
            mapTN.SetActive(false);
            string _pathBase = Application.persistentDataPath + "/Courses/Videos/";
            if (!Directory.Exists(_pathBase))
            {
                Directory.CreateDirectory(_pathBase);
            }

            List<string> videoFilePaths = Directory.GetFiles(_pathBase).ToList();
            List<string> videoFiles = new List<string>();
            videoFilePaths.ForEach(file =>
            {
                videoFiles.Add(Path.GetFileNameWithoutExtension(file));
            });

            videoFiles.ForEach(item => {Debug.Log("Get video file: " + item); });

            Debug.Log(
                string.Format(
                    "Find file with name start with {0}_: {1}",
                    RuntimeData.courseInfo.ID,
                    videoFiles.Any(x => x.StartsWith(RuntimeData.courseInfo.ID + "_"))));
            
            // The course counts as downloaded if any file name starts with the course ID plus an
            // underscore. ID "12" matches "12_360_a" but not "123_a", because of the underscore.
            hasDownloadCourse = videoFiles.Any(x => x.StartsWith(RuntimeData.courseInfo.ID + "_"));

            // With at least one connected BLE device the race goes straight to CheckDownLoad;
            // otherwise a yes/no popup asks first, and Yes takes the same path.
            if (SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices != null && SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Count > 0)
            {
                CheckDownLoad();
                return;
            }

            UIPopupBase popup = UIPopupManager.CreatePopupByName<UIPopupBase>("PopupYesNo",
                "デバイスが接続されていません。\nそのままライドを開始してもよろしいでしょうか？");

            popup.SetMessageAlignment(TextAnchor.MiddleLeft);
            popup.SetMessageFontSize(popup.Message.fontSize - 1);

            popup.OnClickYesCB = () =>
            {
                CheckDownLoad();
            };

            popup.SetTitle("お知らせ");
        });

        // Start begins with no ghost chosen: the status text shows, the chosen-ghost panel is
        // hidden and the scroll view shows nothing yet.
        ghostInfoSelected = false;
        statusText.gameObject.SetActive(true);
        chosenGhost.SetActive(false);
        scrollPlayerGhost.HideAll();
        scrollPlayerGhost.OnCreateOneItem = CreateOneItemGhost;
        scrollPlayerGhost.OnClickOneScrollItem = OnClickItemGhost;
    }

    private void OnEnable()
    {
        // Runs each time the screen is shown: map thumbnail on, overview tab with fade, NPC toggle
        // default, ghost scroll at the top.
        mapTN.SetActive(true);
        SetScreenDefault();
        npcToggle.SetDefault();

        scrollGhost.verticalNormalizedPosition = 1;
        mapCamera = FindObjectOfType<IsCameraMap>();
        
        // Picks up the controller's current ghost list so a later LoadListGhost works on fresh
        // data.
        m_bestResultList = trainingController.m_bestResultList;
    }

    private void OnDisable()
    {
        // Puts the status text back in place of the chosen-ghost panel; ghostInfoSelected itself
        // is not changed here.
        statusText.gameObject.SetActive(true);
        chosenGhost.SetActive(false);
    }

    /// <summary>
    /// Set screen is default
    /// </summary>
    private void SetScreenDefault(bool noFade = false)
    {
        markOverview.SetActive(true);
        markIntro.SetActive(false);
        markRecord.SetActive(false);
        // DisableDetailPanel passes true because the whole screen is already fading out, so these
        // panels switch on at once without their own fade.
        if (noFade)
        {
            courseOverview.SetActive(true);
            courseRightPanel.SetActive(true);
            mapPanel.SetActive(true);
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(new GameObject[]
                {courseOverview, courseRightPanel, mapPanel}));
        }
        courseDescriptionDetail.gameObject.SetActive(false);
        recordPanel.SetActive(false);
        ghostPanel.SetActive(false);
    }

    /// <summary>
    /// Clear detail info
    /// </summary>
    public void ClearDetail()
    {
        // Empties the course texts and the ghost choice; the favorite toggle and GhostPriorityId
        // keep their values until the next InitCourseDetail.
        courseName.text = "";
        courseTime.text = "";
        courseSlope.text = "";
        courseDistance.text = "";
        courseDescription.text = "";
        ghostInfoSelected = false;
        statusText.gameObject.SetActive(true);
        chosenGhost.SetActive(false);
    }

    /// <summary>
    /// Clear record screen
    /// </summary>
    public void ClearRecord()
    {
        // Clears the list object InitRecord stored, which is the caller's list, and zeroes both
        // load counters for the next load.
        listRecord.Clear();
        loadedGhost = 0;
        loadedRecord = 0;

        foreach (var temp in listTop3)
        {
            temp.gameObject.SetActive(false);
        }

        // Removes the rows InitRecord instantiated; Unity destroys them at the end of the frame,
        // so iterating the transform here is not disturbed.
        foreach (Transform _transform in overTop3Content.transform)
        {
            Destroy(_transform.gameObject);
        }
    }

    /// <summary>
    /// Disable detail panel
    /// </summary>
    private async void DisableDetailPanel()
    {
        // Waits for the quick-load overlay before hiding the thumbnail, fading this screen out,
        // resetting tabs without fade and returning to the training menu.
        await trainingController.ShowQuickLoad();

        mapTN.SetActive(false);
        StartCoroutine(FadeController.Instance.ScreenFadeOut(gameObject, true, 0f, null, false));
        SetScreenDefault(true);
        trainingController.ShowMenuTraining(true);
    }

    /// <summary>
    /// OnButtonOverviewClick
    /// </summary>
    public void OnButtonOverviewClick()
    {
        // The marks hold the tab state: clicking the active tab does nothing.
        if (markOverview.activeSelf)
            return;

        mapTN.SetActive(true);
        markOverview.SetActive(true);
        markIntro.SetActive(false);
        markRecord.SetActive(false);
        // ScreenTransit fades the first array out and the second in; here the description, record
        // and ghost panels give way to the overview set.
        StartCoroutine(FadeController.Instance.ScreenTransit(new GameObject[] { courseDescriptionDetail.gameObject, recordPanel, ghostPanel }, new GameObject[] { courseOverview, courseRightPanel, mapPanel }));
    }

    /// <summary>
    /// OnButtonIntroClick
    /// </summary>
    private void OnButtonIntroClick()
    {
        if (markIntro.activeSelf)
            return;

        mapTN.SetActive(true);
        markOverview.SetActive(false);
        markIntro.SetActive(true);
        markRecord.SetActive(false);
        // The intro tab keeps the right panel and map but swaps the overview text for the longer
        // description.
        StartCoroutine(FadeController.Instance.ScreenTransit(new GameObject[] { courseOverview, recordPanel, ghostPanel }, new GameObject[] { courseDescriptionDetail.gameObject, courseRightPanel, mapPanel }));
    }

    /// <summary>
    /// OnButtonRecordClick
    /// </summary>
    private void OnButtonRecordClick()
    {
        if (markRecord.activeSelf)
            return;
        mapTN.SetActive(false);
        markOverview.SetActive(false);
        markIntro.SetActive(false);
        markRecord.SetActive(true);
        // The record tab hides the thumbnail, overview, description and right panel and fades in
        // only the record panel.
        StartCoroutine(FadeController.Instance.ScreenTransit(new GameObject[] { courseOverview, courseDescriptionDetail.gameObject, courseRightPanel }, new GameObject[] { recordPanel }));
    }

    private void OnButtonGhostClick()
    {
        // Toggles between the map and ghost panels according to which is active in the hierarchy;
        // the thumbnail is shown only with the map.
        if (mapPanel.activeInHierarchy)
        {
            mapTN.SetActive(false);
            StartCoroutine(FadeController.Instance.ScreenTransit(mapPanel, ghostPanel));
        }
        else
        {
            mapTN.SetActive(true);
            StartCoroutine(FadeController.Instance.ScreenTransit(ghostPanel, mapPanel));
        }
    }

    private void ShowDownloadScreen()
    {
        // Created once from the prefab under the first child Canvas and reused. Unity's bool check
        // also treats a destroyed instance as missing, so a new one is made then.
        if (!downloadScreen)
        {
            downloadScreen = Instantiate(downloadScreenPrefab, GetComponentInChildren<Canvas>().transform);
        }

        downloadScreen.gameObject.SetActive(true);
        StartCoroutine(FadeController.Instance.ScreenFadeIn(downloadScreen.gameObject));
        downloadScreen.SetupScreen(RuntimeData.courseInfo);
        // Keeps the notification detector pointed at the current download screen instance.
        notificationDetection.downloadScreen = downloadScreen;
    }

    private void CheckDownLoad()
    {
        // No local video: the popup offers streaming with Yes and the download screen with No.
        if (!hasDownloadCourse)
        {
            var popup = UIPopupManager.CreatePopupByName<UIPopupBase>("PopupYesNo", "コースデータをダウンロードしますか？\nダウンロードすると高画質でプレイすることができます。") as UIPopupYesNo;
            popup.SetMessageAlignment(TextAnchor.MiddleLeft);

            // Finds the course entry by comparing its numeric id, as a string, with
            // RuntimeData.courseInfo.ID.
            var courseTraining = trainingController.trainingsInfos.FirstOrDefault(x => x.id.ToString() == RuntimeData.courseInfo.ID);
            popup.OnClickYesCB = () =>
            {
                // A stream counts as present when its URL is not blank. Both present lets the user
                // pick; only the 360 URL sets isRace360 true with that URL; only the 180 URL sets
                // it false with the 180 URL.
                bool isStreamVideo180 = !string.IsNullOrWhiteSpace(courseTraining.streamVideo180);
                bool isStreamVideo360 = !string.IsNullOrWhiteSpace(courseTraining.streamVideo);
                //Have both file stream
                if (isStreamVideo180 && isStreamVideo360)
                {
                    VideoModeSelect();
                    return;
                }

                RuntimeData.courseInfo.isRace360 = isStreamVideo360;
                RuntimeData.courseInfo.StreamVideo = isStreamVideo360 ? courseTraining.streamVideo : courseTraining.streamVideo180;
                Debug.Log("----- Trainning CheckDownLoad StreamVideo = " + RuntimeData.courseInfo.StreamVideo);
                SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = false;
                joinRoom();
            };

            popup.OnClickNoCB = () =>
            {
                ShowDownloadScreen();
            };

            popup.SetTitle("お知らせ");
            popup.SetTextButtonYes("ライドスタート");
            popup.SetTextButtonNo("ダウンロード");
            return;
        }
        else
        {
            // Downloaded case: file names are tested for the "<ID>_通常_" and "<ID>_360_" prefixes.
            // Both present lets the user pick; otherwise isRace360 follows whether a 360 file
            // exists.
            string _pathBase = Application.persistentDataPath + "/Courses/Videos/";
            List<string> videoFilePaths = Directory.GetFiles(_pathBase).ToList();
            List<string> videoFiles = new List<string>();
            videoFilePaths.ForEach(file =>
            {
                videoFiles.Add(Path.GetFileNameWithoutExtension(file));
            });
            bool hasDownloaded180 = videoFiles.Any(x => x.StartsWith(RuntimeData.courseInfo.ID + "_通常_"));
            bool hasDownloaded360 = videoFiles.Any(x => x.StartsWith(RuntimeData.courseInfo.ID + "_360_"));
            if (hasDownloaded180 && hasDownloaded360)
            {
                VideoModeSelect();
                return;
            }
            else
            {
                RuntimeData.courseInfo.isRace360 = hasDownloaded360;
            }
        }
        
        //have downloaded file
        SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = false;
        joinRoom();
    }

    private void VideoModeSelect()
    {
        // Yes picks the 360 stream and No the normal stream; each branch sets StreamVideo and
        // isRace360, clears demo mode and joins.
        var popup = UIPopupManager.CreatePopupByName<UIPopupBase>("PopupYesNo",
            "<size=24>このコースは2種類のライドモード選択することができます。\nどちらにしますか？\n\n<size=16>※通常モードではカメラが前方のみになりますが、よりきれいな映像で楽しむことができます</size></size>") as
            UIPopupYesNo;

        popup.SetTitle("ライドモード選択");
        popup.SetTitleColor(Color.HSVToRGB(0.9444444f, 0.32f, 1));
        popup.SetTextBoxWidth(874);
        popup.SetTextButtonYes("360度動画");
        popup.SetTextButtonNo("通常動画");
        popup.SetColorButtonNo(popupBtnNoColor);

        var courseTraining = trainingController.trainingsInfos.FirstOrDefault(x => x.id.ToString() == RuntimeData.courseInfo.ID);
        popup.OnClickYesCB = () =>
        {
            RuntimeData.courseInfo.StreamVideo = courseTraining.streamVideo;
            RuntimeData.courseInfo.isRace360 = true;
            SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = false;
            joinRoom();
        };

        popup.OnClickNoCB = () =>
        {
            RuntimeData.courseInfo.StreamVideo = courseTraining.streamVideo180;
            RuntimeData.courseInfo.isRace360 = false;
            SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = false;
            joinRoom();
        };

    }

    private void CheckPlayerInfoDownload()
    {
        Debug.Log($"<color=cyan>loaded record: {loadedRecord}-{listRecord.Count}, loaded ghost: {loadedGhost}-{m_bestResultList.Count}</color>");
        // Hides quick-load once record loads reach min(record count, 10) and ghost loads equal the
        // ghost list length. With 12 records and 4 ghosts it waits for 10 and 4; earlier calls do
        // nothing.
        if (loadedRecord == Math.Min(listRecord.Count, 10) && loadedGhost == m_bestResultList.Count)
        {
            StartCoroutine(trainingController.HideQuickLoad());
        }
    }

    void CreateOneItemGhost(UIScrollItemBase item)
    {
        // Local callback passed to each row, so every finished ghost load raises loadedGhost and
        // rechecks the overlay.
        void OnDownloadComplete()
        {
            loadedGhost++;
            CheckPlayerInfoDownload();
        }

        var item_ = (UIItemListGhost) item;
        // MyIndex ties the scroll row back to its entry in m_bestResultList.
        int index_ = item_.MyIndex;

        if (m_bestResultList[index_] is GhostData<ResultGame> ghostData1)
        {
            // The second argument tells the row whether a priority ghost exists for this course.
            item_.SetGhostData(ghostData1.data, GhostPriorityId.HasValue, OnDownloadComplete);

            // The VIP star goes only on the ResultGame entry whose id equals the priority id;
            // GhostInfo entries get no SetVIPStar call.
            if (GhostPriorityId.HasValue)
            {
                if(ghostData1.id == GhostPriorityId.GetValueOrDefault())
                {
                    item_.SetVIPStar(true);
                }
                else
                {
                    item_.SetVIPStar(false);
                }
            }
            else
            {
                item_.SetVIPStar(false);
            }
        }
        else if (m_bestResultList[index_] is GhostData<GhostInfo> ghostData2)
        {
            item_.SetGhostData(ghostData2.data, GhostPriorityId.HasValue, OnDownloadComplete);
        }
    }

    void OnClickItemGhost(UIScrollItemBase item)
    {
        Debug.Log("Clicking ghost");
        UIItemListGhost ghostItem = item as UIItemListGhost;
        // The clicked ghost's name is stored in PlayerPrefs under "nameGhost" on every click, even
        // one that deselects.
        PlayerPrefs.SetString("nameGhost", ghostItem.Name);

        // A different item deselects the previous one and selects this one. Clicking the same item
        // toggles its selection, and the name/time panel follows IsSelected.
        if (trainingController.currentGhostSelectItem != ghostItem)
        {
            trainingController.currentGhostSelectItem?.UnSelect();
            ghostItem.Select();

            ghostInfoSelected = true;
            statusText.gameObject.SetActive(false);
            ghostName.text = ghostItem.Name;
            ghostTime.text = ghostItem.Time;
            chosenGhost.SetActive(true);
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

            ghostInfoSelected = ghostItem.IsSelected;
            if (ghostInfoSelected)
            {
                statusText.gameObject.SetActive(false);
                ghostName.text = ghostItem.Name;
                ghostTime.text = ghostItem.Time;
                chosenGhost.SetActive(true);
            }
            else
            {
                statusText.gameObject.SetActive(true);
                chosenGhost.SetActive(false);
            }
        }

        // Remembered on the controller so the next click can compare with it and joinRoom can read
        // the chosen ghost's data.
        trainingController.currentGhostSelectItem = ghostItem;
    }

    void joinRoom()
    {
        // Back and download buttons are turned off here and not turned back on in this method.
        buttonBack.interactable = false;
        btnDownload.interactable = false;
        // Saves the course info as JSON at a path built from VIDEO_DATA_PATH, the persistent data
        // path and the course ID.
        FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID), JsonConvert.SerializeObject(RuntimeData.courseInfo));

        // Room name is "TRAINING_" plus the course ID, e.g. "TRAINING_12".
        var roomName = "TRAINING_" + RuntimeData.courseInfo.ID;

        Debug.Log(RuntimeData.user.info.nickname);
        Debug.Log(RuntimeData.user.info.userId);

        RuntimeData.user.type = 0;

        // Options carry name and userId, then recordId or ghostId, npc and clientType, depending
        // on the choices below.
        Dictionary<string, object> options = new Dictionary<string, object>();
        options.Add("name", RuntimeData.user.info.nickname);
        options.Add("userId", RuntimeData.user.info.userId);

        SoundManager.Instance.listIndexSound = RuntimeData.courseInfo.listIdSound;
        SoundManager.Instance.PlayRandom();

        // The ghost ranking list is rebuilt on every join, so earlier entries are dropped first.
        RuntimeData.ghostRankingList.Clear();

        // A ResultGame ghost sets a normal ghost race with recordId, its time cast to int. A
        // GhostInfo ghost sets pro racing with ghostId. Either way one ranking entry is added.
        if (ghostInfoSelected)
        {
            if (trainingController.currentGhostSelectItem?.CurrentData is GhostData<ResultGame> resultData)
            {
                RuntimeData.GhostInfo = resultData.data;

                RuntimeData.isProRacing = false;

                options.Add("recordId", resultData.id);
                RuntimeData.ghostRankingList.Add(new GhostInfo()
                {
                    id = resultData.id,
                    time = (int) resultData.data.time,
                    name = resultData.name,
                    iconUrl = resultData.iconUrl
                });
            }
            else
            {
                if (trainingController.currentGhostSelectItem?.CurrentData is GhostData<GhostInfo> ghostData)
                {
                    RuntimeData.isProRacing = true;

                    options.Add("ghostId", ghostData.id);
                    RuntimeData.ghostRankingList.Add(new GhostInfo()
                    {
                        id = ghostData.id,
                        time = ghostData.data.time,
                        name = ghostData.name,
                        iconUrl = ghostData.iconUrl
                    });
                }
            }
        }

        // NPCs join only with the toggle on and a non-empty NPC list; their ids go into options
        // and their entries into the ranking list.
        if (npcToggle.isOn && trainingController.m_npcList.Count > 0)
        {
            options.Add("npc", trainingController.m_npcList.Select(x => x.id));
            RuntimeData.ghostRankingList.AddRange(trainingController.m_npcList);
        }

        options.Add("clientType", "PLAYER");

        SingletonMonoBehaviour<PlayerManager>.Instance.IsRacingWithNPC = npcToggle.isOn;
        SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode = ghostInfoSelected;

        Debug.LogError("IsGhostRacingMode: " + SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode);

        var mapControl = trainingController.mapbox.GetMapControl();
        var cameraTarget = GameObject.Find("MapCamera").transform;

        // If several checkpoints are marked as the start, the last one found in the loop wins.
        var cps = FindObjectsOfType<Checkpoint>();

        Checkpoint startPoint = null;
        if (cps != null)
        {
            for (int i = 0; i < cps.Length; i++)
            {
                if (cps[i].IsStartPoint)
                {
                    startPoint = cps[i];
                }
            }
        }

        GameObject.Find("LinesOnMap").GetComponent<TubeRenderer>().setting = false;

        // Without a start checkpoint the camera steps are skipped and the room is joined at once.
        if (startPoint == null)
        {
            OnDone();
            return;
        }

        var cpTransform = startPoint.transform;

        var changeStatus = new ChangeButtonStatus(btnRace, false);

        var focusCampaStep = new FocusCameraToStartPoint(cameraTarget, cpTransform);
        var zoomStep = new ZoomStartPoint(cpTransform, mapControl.MapCamera);

        // Runs in order: race button off, camera moved to the start point, then zoom. OnDone is
        // attached before Execute starts the steps.
        var trainingSequence = new SequenceRunner(changeStatus, focusCampaStep, zoomStep);

        trainingSequence.Initialize();
        trainingSequence.OnFinish += OnDone;
        trainingSequence.Execute();

        // Records the join time, connects to the game room with the built options and fades in the
        // loading overlay.
        void OnDone()
        {
            RuntimeData.joinRoomTrackingTime = Time.realtimeSinceStartup;
            RoomManager.QuickConnect(roomName, options, Room.GAME_ROOM);
            StartCoroutine(FadeController.Instance.ScreenFadeIn(loading));
        }
    }

    private void OnChangeFavorite(bool value)
    {
        // On sends a favorite request and off sends a delete, both using the course ID parsed as
        // an int and both fire-and-forget with Forget.
        if (value)
        {
            int courseId = -1;
            int.TryParse(RuntimeData.courseInfo.ID, out courseId);
            if (courseId != -1)
            {
                Favorite.SetFavoriteCourse(courseId, "course").Forget();
            }
        }
        else
        {
            int courseId = -1;
            int.TryParse(RuntimeData.courseInfo.ID, out courseId);
            if (courseId != -1)
            {
                Favorite.DeleteFavoriteCourse(courseId, "course").Forget();
            }
        }
    }
}
