/*
 * Drives the result screen shown when a ride ends. It fills the time, calorie and distance texts
 * and the today, weekly and monthly totals, builds ranked player slots, and lets the rider capture
 * the screen and share it through an embedded web view. The public entry points are
 * ShowResultAsync and ShowResult. ShowEvent writes the shared texts and records myRank, which
 * UpdateEventResult then advances to append slots. Sharing runs from the buttons wired in Start
 * through the ScreenShot coroutine, then SocialUpload, then OpenURL. The ghost and share-ride
 * loaders fill member lists that the scroll item callbacks read back by index.
 */
using DG.Tweening;
using jp.co.galvivio.Application.RoomManagement;
using static Networking.Api;
using Newtonsoft.Json;
using RBLib.ExtensionMethods;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuplex.WebView;
using Zenject;

public class ResultScreen : SingletonMonoBehaviour<ResultScreen>
{
    /// <summary>
    /// Passed to graphDistance.CreateChart in ShowFreeRide, so the distance chart always spans this
    /// fixed range whatever the ride length.
    /// </summary>
    private const int MAX_DISTANCE = 11000;

    /// <summary>
    /// Gives header text only for RoomManager.mode 1 and 4. Any other mode yields an empty string,
    /// so GetCourseInfo blanks the header in those modes.
    /// </summary>
    private string Title
    {
        get
        {
            switch (RoomManager.mode)
            {
                case 1:
                    return "シェアライド";
                
                case 4:
                    return "ソロライド"; 
                
                default:
                    return string.Empty;
            }
        }
    }

    [SerializeField] private GameObject[] resultTransform;
    [SerializeField] private GameObject[] resultTransformTR;
    [SerializeField] private GameObject Background;
    /// <summary>
    /// Filled by GetPlayersList and read by index in CreateOneItemSharePlayer. The scroll list
    /// itself holds only placeholders of the same count.
    /// </summary>
    protected List<UserInfo> m_PlayerList = new List<UserInfo>();
    /// <summary>
    /// Mixes GhostData&lt;ResultGame&gt; and GhostData&lt;GhostInfo&gt; entries. CreateOneItemGhost
    /// switches on the concrete type to bind each row.
    /// </summary>
    protected List<ItemDataBase> m_bestResultList = new List<ItemDataBase>();
    /// <summary>
    /// Holds at most three results taken after the displayed ghosts in GetGhostList.
    /// </summary>
    protected List<GhostInfo> m_npcList = new List<GhostInfo>();


    #region >>>>>>>>>>>>>>>>>.Common Part

    [SerializeField] Text txtresultHeader;

    [SerializeField] Button btnBack;

    public GameObject objLoading;

    [SerializeField] GameObject rightPanelQuickLeave;

    #endregion

    #region >>>>>>>>>>>>>>>>>. QuickLeave Part
    [SerializeField] GameObject stats;
    [SerializeField] Text Bestrecord;
    [SerializeField] Text TimeCurrent;
    [SerializeField] Text TimeGhost;
    [SerializeField] Text Bonus;
    [SerializeField] Text NameCourse;

    #endregion

    #region >>>>>>>>>>>>>>>>>.Freeride Part
    [Header("Freeride")]

    [SerializeField] GameObject rightPanel;

    [SerializeField] StaticGraph staticGraph;

    [SerializeField] Text txtTime;

    [SerializeField] Text txtBestTime;

    [SerializeField] Text txtDistance;

    [SerializeField] Text txtCalories;

    [SerializeField] Transform staticGraphsContainer;

    [SerializeField] GraphDistance graphDistance;

    [SerializeField] GameObject upRankPopup;

    [SerializeField] Text txtNewRank;

    #endregion

    #region >>>>>>>>>>>>>>>>>.Event Part

    [Header("Event")]

    [SerializeField] GameObject rightPanelEvent;

    [SerializeField] Text txtEventRank;

    [SerializeField] Text txtEventDetail;

    [SerializeField] GameObject playerResultSlot;

    [HideInInspector]
    [SerializeField] ListPlayerPanel listPlayerPanel;

    /// <summary>
    /// Rank of the local player from the last ShowEvent. A value of 0 makes UpdateEventResult do
    /// nothing; otherwise each call raises it by one.
    /// </summary>
    private int myRank;
    #endregion

    #region >>>>>>>>>>>>>>>>>.Share
    [SerializeField] Button FBShare;
    [SerializeField] Button TwitterShare;
    private const string FBShareURL = "https://www.facebook.com/sharer.php?u=";
    private const string TWShareURL = "https://twitter.com/intent/tweet?url=";
    private const string cloudImagePath = "https://share.example/api/share/";
    private string ScreenshotPath;

    [SerializeField] GameObject WebviewObj;
    [SerializeField] RawImage WebRenderer;
    [SerializeField] GameObject WebLoadImage;
    [SerializeField] GameObject WebBG;

    /// <summary>
    /// Both web view references are found in Start among WebviewObj's children, inactive ones
    /// included.
    /// </summary>
    private CanvasWebViewPrefab canvasWebViewPrefab;
    private GameObject btnCloseWebView;
    #endregion

    #region >>>>>>>>>>>>>>>>>.Total history Part
    [Header("Total")]
    [SerializeField] Text totalKcal;
    [SerializeField] Text totalTime;
    [SerializeField] Text totalMileages;

    [Header("Monthly")]
    [SerializeField] Text monthlyKcal;

    [SerializeField] Text monthlyTime;

    [SerializeField] Text monthlyMileages;

    [Header("Weekly")]
    [SerializeField] Text weeklyKcal;

    [SerializeField] Text weeklyTime;

    [SerializeField] Text weeklyMileages;
    #endregion
    #region >>>>>>>>>>>>>>>>>. Sharing Data Leave Scene

    [SerializeField] protected UIScrollBase scrollPlayer;

    #endregion

    /// <summary>
    /// Parent objects of the current-time and ghost-time texts, cached in Start.
    /// </summary>
    private GameObject timeCurrent;
    private GameObject timeGhost;

    [SerializeField] private GameObject containerDLTC;

    [SerializeField] private VideoTimeService vTS;
    [SerializeField] private FamousPlaceViewModel famousPlace;
    private ProcessVideo video;

    private void Start()
    {
        // objLoading is optional and is null-checked here and again in BackToTitle.
        if (objLoading != null)
            objLoading.SetActive(false);

        canvasWebViewPrefab = WebviewObj.GetComponentInChildren<CanvasWebViewPrefab>(true);
        // Takes the first Button under WebviewObj, inactive included, as the close button; its
        // click handler is wired on the next statement.
        btnCloseWebView = WebviewObj.GetComponentInChildren<Button>(true).gameObject;

        btnCloseWebView.GetComponent<Button>().onClick.AddListener(CloseWebView);
        btnBack.onClick.AddListener(BackToTitle);
        FBShare.onClick.AddListener(ShareToFB);
        TwitterShare.onClick.AddListener(ShareToTwitter);

        timeCurrent = TimeCurrent.transform.parent.gameObject;
        timeGhost = TimeGhost.transform.parent.gameObject;
    }

    #region >>>>>>>>>>>>>>>>>.Share Function
    public void CloseWebView()
    {
        // Reverses OpenWebView and also disables the renderer that OpenURL enabled.
        btnCloseWebView.SetActive(false);
        WebBG.SetActive(false);
        WebRenderer.enabled = false;
    }

    private void OpenWebView()
    {
        btnCloseWebView.SetActive(true);
        WebBG.SetActive(true);
    }

    public void ShareToFB()
    {
        // Runs as a coroutine because the capture must wait for the end of the frame and then for
        // the file to be written.
        StartCoroutine(ScreenShot(true));
    }
    public void ShareToTwitter()
    {
        StartCoroutine(ScreenShot(false));
    }

    protected virtual async UniTask OpenURL(string url)
    {
        // The renderer and loading image appear at once. The close button and background appear
        // only after the page has loaded, and the loading image is hidden at that same point.
        WebRenderer.enabled = true;
        WebLoadImage.SetActive(true);
        await canvasWebViewPrefab.WaitUntilInitialized();
        // Load a new URL in the web view.
        canvasWebViewPrefab.WebView.LoadUrl(url);
        // Wait for the current page load to finish.
        await canvasWebViewPrefab.WebView.WaitForNextPageLoadToFinish();
        OpenWebView();
        WebLoadImage.SetActive(false);

    }

    public static async UniTask<bool> ShareImage(string filePath, string caption = "")
    {
        if (string.IsNullOrEmpty(RuntimeData.user.TwitterAccessToken) || string.IsNullOrEmpty(RuntimeData.user.TwitterRefreshToken))
        {
            Debug.LogWarning("Twitter account haven't logged yet!");
            return false;
        }
        var webRequest = new UnityWebRequest();
        try
        {
            await UnityWebRequest.Get(filePath).SendWebRequest();
        }
        catch (Exception e)
        {
            Debug.LogError("False to load image: " + e.Message);
            return false;
        }
        return false;
    }
    IEnumerator ScreenShot(bool isFBShare)
    {

        // Capturing after rendering finishes makes the screenshot contain the completed result UI.
        yield return new WaitForEndOfFrame();

        // The time stamp plus user id is reused without its .png extension as the image name in
        // the share link, so SocialUpload receives both forms.
        string currentTime = DateTime.Now.ToString("MMddyyHHmmss");
        currentTime += RuntimeData.user.info.userId.ToString();
        string imagePath = currentTime + ".png";

        // CreateDirectory with a relative name resolves against the process working directory.
        // Because dir.FullName is absolute, Path.Combine drops persistentDataPath and keeps only
        // that directory plus the file name.
        var dir = Directory.CreateDirectory("Screenshots");
        var fullPath = Path.Combine(Application.persistentDataPath, dir.FullName, imagePath);
        Debug.Log(fullPath + " Taked!");
        ScreenCapture.CaptureScreenshot(fullPath);

        // CaptureScreenshot writes the file asynchronously, so the coroutine waits one second
        // before ReadAllBytes. If the file is still absent, the read throws and the coroutine ends
        // without uploading.
        yield return new WaitForSeconds(1f);
        byte[] bytes = File.ReadAllBytes(fullPath);
        // The upload is fire-and-forget. SocialUpload reports the outcome itself, either as a web
        // view or as a failure popup.
        SocialUpload(isFBShare, bytes, imagePath, currentTime).Forget();
    }

    protected virtual async UniTask SocialUpload(bool isFBShare, byte[] imageData, string fileName, string imageName)
    {
        // Both branches upload the bytes the same way and differ only in the share URL prefix
        // placed before the cloud image path and the image name.
        if (isFBShare)
        {
            var fbUploadResult = await Auth.FacebookUpload(imageData, fileName);

            if (fbUploadResult)
            {
                // Not awaited, so SocialUpload finishes while the share page is still loading.
                OpenURL(FBShareURL + cloudImagePath + imageName).Forget();
            }
            else
            {
                UIPopupManager.CreatePopup<UIPopupBase>("リザルト画面をシェアできません。", null)
                                  .SetTitle("シェアに失敗");
            }
        }
        else
        {
            var fbUploadResult = await Auth.FacebookUpload(imageData, fileName);

            if (fbUploadResult)
            {
                OpenURL(TWShareURL + cloudImagePath + imageName).Forget();
            }
            else
            {
                UIPopupManager.CreatePopup<UIPopupBase>("リザルト画面をシェアできません。", null)
                                  .SetTitle("シェアに失敗");
            }
        }
    }

    #endregion

    /// <summary>
    /// Supplied by Zenject injection. ShowResultAsync awaits it before the screen becomes visible.
    /// </summary>
    [Inject] private readonly UserRankResolver m_userRankResolver;

    public async UniTask ShowResultAsync(ResultGame resultGame)
    {
        Debug.Log("is showing result");
        // The bike is stopped and the rank points are collected before the screen is activated, so
        // a slow rank call delays the whole screen.
        BLEManager.Instance.StopInBikeDoor();
        await m_userRankResolver.IsLevelUpAndCollectRankPoint();

        gameObject.SetActive(true);
        Background.SetActive(true);

        SoundManager.Instance.PlayBackgroundMusic(3);
        Debug.Log("RRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRR " + RoomManager.mode);

        // Modes 1, 4, 2, 3 and 6 all go through ShowEvent. Any other mode activates the screen and
        // music but fills no texts.
        if (RoomManager.mode == 1 || RoomManager.mode == 4)
        {
            ShowEvent(resultGame);
        }
        else if (RoomManager.mode == 2 || RoomManager.mode == 3 || RoomManager.mode == 6)
        {
            ShowEvent(resultGame);
        }
    }

    //結果をコース終了時に呼び出す
    public async UniTask ShowResult()
    {
        // Unlike ShowEvent, the run's values come from live objects rather than a ResultGame: kcal
        // from the first NewStatsComponent found, time from GameController, and distance from the
        // geometry at the local biker's current road index.
        NameCourse.text = RuntimeData.courseInfo.Name;

        containerDLTC.SetActive(false);

        float todayTime = RuntimeData.user.info.total.today.time;
        float todayCalo = RuntimeData.user.info.total.today.calories;
        float todayMile = RuntimeData.user.info.total.today.mileages;
        Debug.LogError("ShowResult");

        BLEManager.Instance.StopInBikeDoor();
        Background.SetActive(true);

        SoundManager.Instance.PlayBackgroundMusic(3);
        BikePlayer localBiker = PlayerManager.Instance.LocalBiker;
        //文字列表示
        float calories = FindObjectOfType<NewStatsComponent>().GetKcal();
        float time = GameController.Instance.GetResultTime();
        float lenght = localBiker.DataCourse.courseInfo.GeometryList[localBiker.IndexRoad].Distance;

        // FloatToStringTime splits the integer part of its argument by 60, so time is scaled by
        // 1/60 before the call.
        txtTime.text = FloatToStringTime(time / 60f);
        txtCalories.text = string.Format("{0:N1}", calories) + " <size=17>kcal</size>";
        // Values under 100 show as 0.0 km; larger ones are divided by 1000 and shown with one
        // decimal. For example, 2345 becomes 2.3 km and 99 becomes 0.0 km.
        txtDistance.text = lenght >= 100 ? string.Format("{0:N1}", lenght / 1000) + " km" : "0.0 km";

        // Every total adds this run to the stored today, monthly and weekly figures. Stored times
        // are divided by 1000 before the run's time is added.
        var price = RuntimeData.user.info.total;
        totalKcal.text = string.Format("{0:N1}", (todayCalo + calories)) + " <size=17>kcal</size>";
        totalTime.text = FloatToStringTime((todayTime / 1000 + time) / 60);
        // Addition binds tighter than >=, so the 100 threshold applies to the summed distance, not
        // to lenght alone.
        totalMileages.text = todayMile + lenght >= 100 ? string.Format("{0:N1}", (todayMile + lenght) / 1000) + " km" : "0.0 km";

        monthlyKcal.text = string.Format("{0:N1}", (price.monthly.calories + calories)) + " <size=17>kcal</size>";
        monthlyTime.text = FloatToStringTime((price.monthly.time / 1000 + time) / 60);
        monthlyMileages.text = price.monthly.mileages + lenght >= 100 ? string.Format("{0:N1}", (price.monthly.mileages + lenght) / 1000) + " km" : "0.0 km";

        weeklyKcal.text = string.Format("{0:N1}", (price.weekly.calories + calories)) + " <size=17>kcal</size>"; ;
        weeklyTime.text = FloatToStringTime((price.weekly.time / 1000 + time) / 60);
        weeklyMileages.text = price.weekly.mileages + lenght >= 100 ? string.Format("{0:N1}", (price.weekly.mileages + lenght) / 1000) + " km" : "0.0 km";

    }

    protected virtual async UniTask GetCourseInfo(int id)
    {
        // The header is set only after the course request completes.
        await Courses.GetCourseFromId(id);

        txtresultHeader.text = Title;
    }

    public string FloatToStringTime(float min)
    {
        // Truncates to an int, then uses whole sixties as the first field and the remainder as the
        // second. For example, 125.7 gives m 2 and s 5, so "02:05". Inputs of 6000 or more give a
        // first field with more than two digits.
        int m = (int)min / 60;
        int s = (int)min - 60 * m;

        return String.Format("{0:00}:{1:00}", m, s);
    }

    //フリーライド終了時に呼び出す
    private void ShowFreeRide(ResultGame resultGame)
    {
        // Ghost racing mode is cleared before the texts are filled.
        PlayerManager.Instance.IsGhostRacingMode = false;
        txtresultHeader.text = Title;
        var result = resultGame;
        Bestrecord.text = "ベストレコード： " + MyUtils.ConvertSecoundToTime(result.bestTime / 1000, true);
        txtBestTime.text = MyUtils.ConvertSecoundToTime(result.bestTime / 1000, true);
        txtTime.text = MyUtils.ConvertSecoundToTime((int)result.time / 1000, true);
        txtCalories.text = result.calories.ToString().Replace(',', '.');
        // Replace turns a comma decimal separator from the current culture into a dot.
        txtDistance.text = string.Format("{0:0.000}", result.mileages / 1000.0f).Replace(',', '.') + " km";

        // The chart is built with the fixed MAX_DISTANCE range, reward items are added, and only
        // then is the current distance marker set.
        graphDistance.CreateChart(MAX_DISTANCE);
        graphDistance.CreateRewardItem();
        graphDistance.SetCurrentDistance((int)result.mileages);

        RectTransform tra = graphDistance.GetComponent<RectTransform>();
        tra.anchorMin = new Vector2(0, 0);
        tra.anchorMax = new Vector2(1, 1);
        tra.SetLeft(30);
        tra.SetRight(30);
        tra.SetTop(0);
        tra.SetBottom(5);

        // A speed graph is created only when speed samples exist. Its average line is
        // mileages/1000 divided by time taken through /1000, /60 and /60, matching the km/h label.
        if (result.speed.Length > 0)
        {
            var speedGraph = Instantiate(staticGraph, staticGraphsContainer).GetComponent<StaticGraph>();
            var averageSpeed = result.mileages / 1000 / (result.time / 1000 / 60 / 60);
            Debug.Log(averageSpeed);
            speedGraph.CreateGraph("Speed (km/h)", result.speed, averageSpeed);
            RectTransform transform = staticGraphsContainer.GetComponent<RectTransform>();
            transform.anchorMin = new Vector2(0, 0);
            transform.anchorMax = new Vector2(1, 1);
            transform.SetLeft(30);
            transform.SetRight(30);
            transform.SetTop(0);
            transform.SetBottom(5);
        }

        bool hasPower = result.power.Length > 0;
        bool hasHeartbeat = result.heartRate.Length > 0;
        bool hasCadence = result.cadence.Length > 0;
        bool hasBloodLevel = result.lacticAcid.Length > 0;
    }

    //イベント、コンペモードの場合は、こっちを呼び出す
    private void ShowEvent(ResultGame result)
    {
        // Today's totals include this result, but the monthly and weekly texts below show only the
        // stored figures.
        var todayTime = RuntimeData.user.info.total.today.time;
        var todayCalo = RuntimeData.user.info.total.today.calories;
        var todayMile = RuntimeData.user.info.total.today.mileages;

        NameCourse.text = RuntimeData.courseInfo.Name;
        myRank = result.ranking;

        // Fire-and-forget: the header is set whenever the course request returns, possibly after
        // the rest of this method has run.
        GetCourseInfo(result.courseId).Forget();
        rightPanel.SetActive(false);
        Bestrecord.text = "ベストレコード： " + MyUtils.ConvertSecoundToTime(result.bestTime / 1000, true);
        Bonus.text = "レースボーナス: 0";
        txtEventRank.text = string.Format("{0}", result.ranking);
        // result.time is divided by 60 and by 1000 before FloatToStringTime splits it by 60.
        txtTime.text = FloatToStringTime(result.time / 60f / 1000f);
        txtCalories.text = string.Format("{0:N1}", result.calories) + " <size=17>kcal</size>";

        txtDistance.text = result.mileages >= 100 ? string.Format("{0:N1}", result.mileages / 1000) + " km" : "0.0 km";

        var price = RuntimeData.user.info.total;
        totalKcal.text = string.Format("{0:N1}", todayCalo + result.calories) + " <size=17>kcal</size>";
        totalTime.text = FloatToStringTime((todayTime + result.time) / 60 / 1000);
        totalMileages.text = todayMile + result.mileages >= 100 ? string.Format("{0:N1}", (todayMile + result.mileages) / 1000) + " km" : "0.0 km";

        monthlyKcal.text = string.Format("{0:N1}", price.monthly.calories) + " <size=17>kcal</size>";
        monthlyTime.text = FloatToStringTime(price.monthly.time / 60 / 1000);
        monthlyMileages.text = price.monthly.mileages >= 100 ? string.Format("{0:N1}", price.monthly.mileages / 1000) + " km" : "0.0 km";

        weeklyKcal.text = string.Format("{0:N1}", (price.weekly.calories)) + " <size=17>kcal</size>"; ;
        weeklyTime.text = FloatToStringTime(price.weekly.time / 60 / 1000);
        weeklyMileages.text = price.weekly.mileages >= 100 ? string.Format("{0:N1}", price.weekly.mileages / 1000) + " km" : "0.0 km";
        // Ghost and NPC races rank locally. The player's own entry is appended to the shared
        // RuntimeData.ghostRankingList, so calling ShowEvent again appends another entry.
        if (PlayerManager.Instance.IsGhostRacingMode || PlayerManager.Instance.IsRacingWithNPC)
        {
            RuntimeData.ghostRankingList.Add(new GhostInfo()
            {
                id = result.userId,
                name = RuntimeData.user.info.nickname,
                time = (int)result.time,
            });

            // Bike players are assigned by list position before sorting, so entry i must line up
            // with GameController's bike player i. Sort then reorders by GhostInfo's own
            // comparison, and each entry keeps its assigned bike player.
            for (var i = 0; i < RuntimeData.ghostRankingList.Count; i++)
            {
                RuntimeData.ghostRankingList[i].bikePlayer = GameController.Instance.GetBikePlayer(i);
            }

            RuntimeData.ghostRankingList.Sort();

            for (var i = 0; i < RuntimeData.ghostRankingList.Count; i++)
            {
                var obj = Instantiate(playerResultSlot, rightPanelEvent.transform);
                var slot = obj.GetComponent<PlayerResultSlot>();
                slot.bikePlayer = RuntimeData.ghostRankingList[i].bikePlayer;
                // The position after sorting becomes the displayed rank (index 0 shows as 1), and
                // the ghost suffix string is stripped from each name.
                slot.SetupSlot(i + 1, RuntimeData.ghostRankingList[i].iconUrl, RuntimeData.ghostRankingList[i].name.Replace("のゴースト", string.Empty), MyUtils.ConvertSecoundToTime(RuntimeData.ghostRankingList[i].time / 1000, true));
                RuntimeData.ghostRankingList[i].playerResultSlot = slot;
                GameController.Instance.newListPlayer.Add(slot);
                Debug.Log("set up slot 1");
            }
        }
        else
        {
            // Other races use server ranks. Players are walked in rank order and the loop stops at
            // the first rank beyond the local player's, so only players at or ahead of them get
            // slots; with ranking 3, ranks 1 to 3 are shown.
            var mockList = GameController.Instance.players.OrderBy(o => o.rank).ToList();

            for (var index = 0; index < mockList.Count; index++)
            {
                if (mockList[index].rank > result.ranking) break;
                var obj = Instantiate(playerResultSlot, rightPanelEvent.transform);
                var slot = obj.GetComponent<PlayerResultSlot>();
                // The bike player stays null when no controller exists for that session id.
                slot.bikePlayer = PlayerManager.Instance.GetPlayerController(mockList[index].sessionId)?.CurrentBikePlayer;
                slot.SetupSlot(mockList[index].rank, mockList[index].iconUrl,
                               mockList[index].name,
                               MyUtils.ConvertSecoundToTime(((int)mockList[index].time / 1000), true));
                Debug.Log("set up slot 2");

            }
        }
    }

    /// <summary>
    /// Each call reveals the next rank below the last one shown, creating a slot for every player
    /// who holds that rank, ties included.
    /// </summary>
    public void UpdateEventResult()
    {
        // In mode 4, ghost and NPC rides already built their full list in ShowEvent, so nothing is
        // added here.
        if (RoomManager.mode == 4)
        {
            if (PlayerManager.Instance.IsGhostRacingMode || PlayerManager.Instance.IsRacingWithNPC)
                return;
        }

        if (myRank == 0)
            return;

        // For example, after ShowEvent with rank 3, the first call shows rank 4 players and the
        // next call shows rank 5.
        myRank++;

        foreach (var player in GameController.Instance.players.OrderBy(x => x.rank).ToList())
        {
            if (player.rank == myRank)
            {
                var obj = Instantiate(playerResultSlot, rightPanelEvent.transform);
                obj.GetComponent<PlayerResultSlot>().bikePlayer = PlayerManager.Instance.GetPlayerController(player.sessionId)?.CurrentBikePlayer;
                obj.GetComponent<PlayerResultSlot>().SetupSlot(player.rank, player.iconUrl, player.name,
                               MyUtils.ConvertSecoundToTime((int)player.time / 1000, true));
                Debug.Log("set up slot 3");
            }
        }
    }

    public void ShowQuickLeave(int BestTime = 0)
    {
        if (RoomManager.mode == 1 || RoomManager.mode == 4)
        {
            // Mode 1 uses a two-line sized header and mode 4 chooses by ghost racing mode. Modes 2
            // and 3 get their header from GetCourseInfo once its request returns; other modes
            // leave the header unchanged.
            txtresultHeader.text = RoomManager.mode == 1 ? "<size=25>シェアライド</size>\nresult" :
            (RoomManager.mode == 4 && PlayerManager.Instance.IsGhostRacingMode ? "ゴースト" : "ソロライド");
        }
        else if (RoomManager.mode == 2 || RoomManager.mode == 3)
        {
            GetCourseInfo(RuntimeData.curentFocusCourse.id).Forget();
        }
        txtEventDetail.gameObject.SetActive(false);
        // BestTime is an int, so /1000 truncates; for example, 65999 becomes 65 before conversion.
        Bestrecord.text = "ベストレコード：" + MyUtils.ConvertSecoundToTime(BestTime / 1000, true);
        Bonus.text = "レースボーナス: 0";
    }

    private void BackToTitle()
    {
        // Teardown runs in this order: show the loading object, disconnect the room, clear player
        // data, reset the music, then load the home scene.
        if (objLoading != null)
            objLoading.SetActive(true);

        RoomManager.Disconnect();

        PlayerManager.Instance.ClearData();

        SoundManager.Instance.BackSoundToTop();

        SceneManager.LoadScene("HomeScene");
    }

    private async UniTask GetGhostList(int courseId)
    {
        // Both requests start before the await, so they run concurrently.
        var userGhostTask = Courses.GetTraningBestResults(courseId);
        var ghostProTask = Courses.GetGhost(courseId);

        var results = await UniTask.WhenAll(userGhostTask, ghostProTask);

        var userGhost = results.Item1;
        var ghostPro = results.Item2;

        Debug.LogError("GetBestResult: " + userGhost.Length);
        m_bestResultList.Clear();

        // One extra result is shown when the local user appears among the results: 4 instead of 3.
        // Take applies to the server order, and only the taken results are then sorted by time.
        var limit = userGhost.FirstOrDefault(x => x.userId == RuntimeData.user.info.userId) != null ? 4 : 3;

        m_bestResultList.AddRange(userGhost.Take(limit).OrderBy(x => x.time).Select(x => new GhostData<ResultGame>(x.id, x, x.playerName)));

        m_bestResultList.AddRange(ghostPro.Select(x => new GhostData<GhostInfo>(x.id, x, x.displayName)));

        m_npcList.Clear();
        // Up to three results after the shown ones become NPC entries. For example, with 10
        // results and a limit of 4, indexes 4 to 6 are used.
        m_npcList.AddRange(userGhost.Skip(limit).Take(3).Select(x => new GhostInfo()
        {
            id = x.id,
            name = x.playerName,
            time = (int)x.time,
        }));
        Debug.LogError("npc_list: " + JsonConvert.SerializeObject(m_npcList));

        // Scroll rows are created from m_bestResultList, and the row callbacks read that same list
        // by MyIndex, so it must not change while the scroll is live.
        scrollPlayer.Initialize(m_bestResultList, null, 0f);
    }

    private void CreateOneItemGhost(UIScrollItemBase item)
    {
        var uiItemList = (UIItemListGhost)item;

        var index = uiItemList.MyIndex;

        // An entry of any other type leaves the row unbound.
        switch (m_bestResultList[index])
        {
            case GhostData<ResultGame> ghostUser:
                Debug.Log($"AAAAAAAAAAAAAAAAAAAAAAAAAAA Ghost {RuntimeData.user.info.userId}");
                uiItemList.SetGhostData(ghostUser.data);
                break;
            case GhostData<GhostInfo> ghostPro:
                Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAAA Ghost455232323");
                uiItemList.SetGhostData(ghostPro.data);
                break;
        }
    }


    private async UniTask GetPlayersList(int courseId)
    {
        var sharePlayersTask = Courses.GetShareRidePlayer(courseId);



        // WhenAll over a single task simply awaits it; element 0 holds its result.
        var sharePlayers = await UniTask.WhenAll(sharePlayersTask);

        var sharePlayer = sharePlayers[0];

        m_PlayerList.Clear();
        for (var i = 0; i < sharePlayer.Length; i++)
        {
            m_PlayerList.Add(new UserInfo()
            {
                nickname = sharePlayer[i].nickname,
                iconUrl = sharePlayer[i].iconUrl,
            });
            Debug.Log("still ok here " + sharePlayer.Length + "index " + i + "name " + sharePlayer[i].nickname);
        }

        // The placeholders only give the scroll its item count; row content comes from
        // m_PlayerList by index.
        var tmpArr = new List<ItemDataBase>();

        foreach (var player in sharePlayer)
        {
            tmpArr.Add(new ItemDataBase());
        }

        scrollPlayer.Initialize(tmpArr, null, 0f);
    }

    private void CreateOneItemSharePlayer(UIScrollItemBase item)
    {
        // The cast throws if the scroll hands over a different item type.
        var uiItemList = (UIItemListPlayer)item;

        var index = uiItemList.MyIndex;

        // MyIndex is valid here because m_PlayerList and the placeholder list were built with the
        // same count.
        uiItemList.SetupPlayer(m_PlayerList[index].nickname, m_PlayerList[index].iconId, m_PlayerList[index].iconUrl);
    }
}
