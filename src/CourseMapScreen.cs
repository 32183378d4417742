/*
 * A Unity screen that lists riding courses in free-ride, share-ride or training mode, shows the
 * selected course's details and map, and loads ghost or player lists for it. One of the Init
 * methods builds one placeholder row per course and hands the rows to the scroll. The scroll then
 * calls CreateOneItem to render each row and OnClickItem on a click. CreateOneItem and OnClickItem
 * read shareRideInfos when RoomManager.mode is MULTIPLY and trainingsInfos otherwise, while the
 * free-ride Init methods load through freeRideInfos. Every Load method downloads course JSON into
 * the shared RuntimeData.courseInfo, copies list fields onto it, moves the row selection and tells
 * the map to redraw. The three comparers sort share rides by title, video length or start time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jp.co.galvivio.Application.RoomManagement;
using static Networking.Api;
using Newtonsoft.Json;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Text = UnityEngine.UI.Text;

/// <summary>
/// Orders share rides by title with string.CompareTo: ascending when up is true, and descending
/// when it is false because the arguments are swapped. If either side is null the pair counts as
/// equal.
/// </summary>
public class SortShareName : IComparer<ShareRideCourse>
{
    public bool up = true;
    public int Compare(ShareRideCourse x, ShareRideCourse y)
    {
        if (x == null || y == null) return 0;
        if (!up) return y.title.CompareTo(x.title); //デフォルトと降順が逆
        return x.title.CompareTo(y.title); //デフォルト＆降順
    }
}

/// <summary>
/// Orders share rides by course.videoTime, ascending or descending by up in the same way as
/// SortShareName.
/// </summary>
public class SortShareTime : IComparer<ShareRideCourse>
{
    public bool up = true;
    public int Compare(ShareRideCourse x, ShareRideCourse y)
    {
        if (x == null || y == null) return 0;
        if (!up) return y.course.videoTime.CompareTo(x.course.videoTime); //デフォルトと降順が逆
        return x.course.videoTime.CompareTo(y.course.videoTime); //デフォルト＆降順
    }
}

/// <summary>
/// Orders share rides by startAt. startAt is the ISO string that LoadShareRideCourse parses, so
/// this is a string comparison. With the fixed "yyyy-MM-ddTHH:mm:ss.fffZ" layout, text order
/// follows time order.
/// </summary>
public class SortShareStartTime : IComparer<ShareRideCourse>
{
    public bool up = true;
    public int Compare(ShareRideCourse x, ShareRideCourse y)
    {
        if (x == null || y == null) return 0;
        if (!up) return y.startAt.CompareTo(x.startAt); //デフォルトと降順が逆
        return x.startAt.CompareTo(y.startAt); //デフォルト＆降順
    }
}
/// <summary>
/// Each row index in scroll is an index into freeRideInfos, shareRideInfos or trainingsInfos,
/// depending on mode. The lists must therefore not change length after scroll.Initialize unless the
/// rows are rebuilt.
/// </summary>
public class CourseMapScreen : MonoBehaviour
{
    #region PRIVATE MEMBERS

    [SerializeField] protected NotificationDetection notificationDetection;

    public List<Course> freeRideInfos;

    public List<ShareRideCourse> shareRideInfos;

    public List<Course> trainingsInfos;

    [SerializeField] protected Text textName;
    [SerializeField] protected Text textContent;
    [SerializeField] protected Text textNumberPlayer;
    [SerializeField] protected Text textVideoTime;
    [SerializeField] protected Text textDistance;
    [SerializeField] protected Text textSlope;
    [SerializeField] protected Text textSlopeMax;
    [SerializeField] protected UIScrollBase scroll;
    [SerializeField] protected OnlineMapsComponent map;
    [SerializeField] protected internal MapboxComponent mapbox;
    [SerializeField] protected DownloadScreen downloadScreenPrefab;
    [SerializeField] protected CaptureScreen capture;
    [SerializeField] protected Button btnDownload;
    [SerializeField] protected Button btnBack;
    [SerializeField] protected OnOffToggle toggleSortName;
    [SerializeField] protected OnOffToggle toggleSortTime;

    [SerializeField] protected Text textGhostInfo;

    [SerializeField] protected GameObject ghostInfoSelected;

    [SerializeField] protected Text txtGhostNameSelected;

    [SerializeField] protected Text txtGhostTimeSelected;
    [SerializeField] protected Image avatarGhostSelected;
    [SerializeField] protected OnOffToggle ghostToggle;
    [SerializeField] protected OnOffToggle npcToggle;
    [SerializeField] protected UIScrollBase scrollGhost;

    protected internal UIItemListGhost currentGhostSelectItem;
    protected UIItemListPlayer currentPlayerSelectItem;
    //Keep reference to Download screen
    protected DownloadScreen downloadScreen;

    //Current selected button
    protected UIScrollItemBase selectedLogo;

    public Canvas parCV;

    [Header("Share Ride")]
    [SerializeField] protected Text textHostName;
    [SerializeField] protected Text textStartTime;
    [SerializeField] protected Image overviewImage;

    protected internal List<ItemDataBase> m_bestResultList = new();
    protected internal List<GhostInfo> m_npcList = new();
    protected internal List<UserInfo> m_sharePlayerList = new();
    /// <summary>
    /// Courses with this id get "無料" appended to their row label when the user is not premium.
    /// </summary>
    protected readonly int FREE_COURSE_ID = 81;
   

    #endregion

    /// <summary>
    /// Reads through to RuntimeData, so the result is whatever course the most recent Load call
    /// stored.
    /// </summary>
    public CourseInfo CourseInfoData => RuntimeData.courseInfo;

    #region UNITY CALLBACKS

    /// <summary>
    /// Overrides the serialized notificationDetection with a scene lookup, and lowers the child
    /// canvas sort order. Rows are rendered and clicks handled only through the two delegates set
    /// here on scroll.
    /// </summary>
    protected virtual void Start()
    {
        notificationDetection = FindObjectOfType<NotificationDetection>();
        GetComponentInChildren<Canvas>().sortingOrder = -1;
        btnBack.onClick.AddListener(OnBackBtnClick);
        btnDownload.onClick.AddListener(ShowDownloadScreen);
        scroll.OnCreateOneItem = CreateOneItem;
        scroll.OnClickOneItem = OnClickItem;
        mapbox.UpdateMapComponent();
        InitUI();
       
    }

    #endregion

    private void InitUI()
    {
        textName.text = string.Empty;
        textContent.text = string.Empty;
        ghostInfoSelected?.SetActive(false);
    }

    #region PROTECTED METHODS

    /// <summary>
    /// Fills one row from the entry at the row's MyIndex. The item is cast to UIItemListCourse,
    /// which throws if the scroll uses another item type.
    /// </summary>
    protected virtual void CreateOneItem(UIScrollItemBase item)
    {

        if (RoomManager.mode == RoomMode.MULTIPLY)
        {

            var newItem = (UIItemListCourse) item;
            var index = newItem.MyIndex;
            // For a non-premium user, course 81 titled "Ride" is shown as "Ride無料".
            newItem.SetText(!RuntimeData.isPremium && shareRideInfos[index].id == FREE_COURSE_ID ?
                shareRideInfos[index].title + "無料"
                : shareRideInfos[index].title);
            Debug.Log("setting highlighter" + shareRideInfos[index].isUserRegisted.ToString());
            // Rows the user has registered for are highlighted.
            newItem.SetHighlighter(shareRideInfos[index].isUserRegisted);
            newItem.Time.text = MyUtils.ConvertSecoundToTime(shareRideInfos[index].course.videoTime);
            newItem.SetTime(shareRideInfos[index].startAt);
            // Add StartAt
            shareRideInfos[index].uiItem = newItem;
        }
        else
        {

            var newItem = (UIItemListCourse) item;
            var index = newItem.MyIndex;
            newItem.SetText(!RuntimeData.isPremium && trainingsInfos[index].id == FREE_COURSE_ID ?
                trainingsInfos[index].name + "無料"
                : trainingsInfos[index].name);
            newItem.Time.text = MyUtils.ConvertSecoundToTime(trainingsInfos[index].videoTime);
            // When there are no tags, "0" is passed instead.
            newItem.SetTag(trainingsInfos[index].tags == null || trainingsInfos[index].tags.Length == 0
                ? "0"
                : trainingsInfos[index].tags[0]);
            
            Debug.Log($"Trainning : {trainingsInfos[index].resolutions?.Length}");
            // The row stays visible only while the current local time is strictly between
            // startDate and endDate. DateTime.Parse throws if either string is null or not a date,
            // which stops this row from being rendered.
            if (DateTime.Compare(DateTime.Parse(trainingsInfos[index].startDate), DateTime.Now) < 0
                && DateTime.Compare(DateTime.Now, DateTime.Parse(trainingsInfos[index].endDate)) < 0)
            {
                newItem.gameObject.SetActive(true);
            }
            else
            {
                newItem.gameObject.SetActive(false);
            }
            
        }

    }

    /// <summary>
    /// The load is started with Forget and not awaited. Overlapping clicks therefore each overwrite
    /// RuntimeData.courseInfo whenever their own download finishes.
    /// </summary>
    protected virtual void OnClickItem(int index)
    {
        if (RoomManager.mode == RoomMode.MULTIPLY) LoadShareRideCourse(index).Forget();
        else LoadTraining(index).Forget();
    }

    /// <summary>
    /// Downloads the course JSON and then overwrites its name, overview, id, video and sound fields
    /// from freeRideInfos. If DownloadCourseInfo returns null, the first assignment throws. musicId
    /// must be non-null for ToList.
    /// </summary>
    protected virtual async UniTask LoadCourse(int index)
    {
        RuntimeData.courseInfo = await DownloadCourseInfo(freeRideInfos[index].mapUrl);
        
        Debug.LogError("mapurl: " + freeRideInfos[index].mapUrl);
        
        Debug.LogError(JsonUtility.ToJson(RuntimeData.courseInfo));

        RuntimeData.courseInfo.Name = freeRideInfos[index].name;
        textName.text = freeRideInfos[index].name;
        textContent.text = freeRideInfos[index].overview;
        RuntimeData.courseInfo.Overview = freeRideInfos[index].overview;
        RuntimeData.courseInfo.ID = freeRideInfos[index].id.ToString();
        RuntimeData.courseInfo.StreamVideo = freeRideInfos[index].streamVideo;
        RuntimeData.courseInfo.listIdSound = freeRideInfos[index].musicId.ToList();

        // Unity rich-text markup styles the label and the "人" unit around the join count.
        textNumberPlayer.text = $"<size=12><color=#61B1E5>現在のプレイヤー数</color></size> {freeRideInfos[index].joinNumber} <size=18><color=#61B1E5>人</color></size>";
        textVideoTime.text = MyUtils.ConvertSecoundToTime(freeRideInfos[index].videoTime);

        var values = "";
        // Metres are turned into kilometres with two decimals, so 12345 m is shown as "12.35". N2
        // adds group separators by the current culture, for example "1,234.50".
        float v = freeRideInfos[index].totalDistance / 1000f;
        values = v.ToString("N2");
        textDistance.text = values == "" ? "0" : values;
        
        values = freeRideInfos[index].slopeAverage.ToString();
        // A positive slope gets an explicit sign, so 3 is shown as "+3". Negative values keep
        // their own "-" and zero stays "0".
        if (freeRideInfos[index].slopeAverage > 0) values = "+" + values;
        textSlope.text = values == "" ? "0" : values;
        
        values = freeRideInfos[index].slopeMax.ToString();
        if (freeRideInfos[index].slopeMax > 0) values = "+" + values;
        textSlopeMax.text = values == "" ? "0" : values + " °";

        RuntimeData.courseInfo.StreamVideo = freeRideInfos[index].streamVideo;

        Debug.Log(RuntimeData.courseInfo.PlaceList.Count);
        RuntimeData.courseInfo.listResolution =freeRideInfos[index].resolutions != null ? freeRideInfos[index].resolutions.ToList() : new List<Resolution>();

        // Deselects the previous row before selecting the new one, so only one row is highlighted.
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }


        // Clears the ghost selection from the previous course before refilling the ghost list.
        currentGhostSelectItem?.UnSelect();
        currentGhostSelectItem = null;
        ghostInfoSelected?.SetActive(false);
        // Fetches ghosts in the background, so the details and map below are updated before the
        // ghost list arrives.
        GetGhosts(freeRideInfos[index].id).Forget();
        selectedLogo = scroll.ListItems[index];
        selectedLogo.Select();
        // AppConfig.USE_MAP_BOX chooses which map component redraws from the courseInfo that was
        // just filled in.
        if (AppConfig.USE_MAP_BOX)
        {
            mapbox.OnCreateDataVideoSuccess();
        }
        else
        {
            map.OnCreateDataVideoSuccess();
        }
    }

    /// <summary>
    /// Does the share-ride version of LoadCourse. It also records the focused ride and its index in
    /// RuntimeData, resolves the host's nickname, shows the start time and loads an overview image.
    /// It tells MapFreeRideScreen about the index if that screen exists.
    /// </summary>
    protected virtual async UniTask LoadShareRideCourse(int index)
    {
        FindObjectOfType<MapFreeRideScreen>()?.CheckButtonSR(index);
       
        RuntimeData.courseInfo = await DownloadCourseInfo(shareRideInfos[index].course.mapUrl);
        RuntimeData.currentFocusShareRide = shareRideInfos[index];
        RuntimeData.currentSRIndex = index;
        RuntimeData.courseInfo.Name = shareRideInfos[index].course.name;
        textName.text = shareRideInfos[index].course.name;
        // Deal with host name
        UserInfo userInfo = await User.SearchPlayerById(shareRideInfos[index].hostId);
        shareRideInfos[index].hostName = userInfo.nickname;
        textHostName.text = shareRideInfos[index].hostName;
        // Parses the UTC timestamp exactly and converts it to local time; ParseExact throws on any
        // other layout. In UTC+9, "...T10:00:00.000Z" becomes 19:00, and after the 15-minute
        // subtraction below it is shown as 18:45.
        DateTime subjectSTime = DateTime.ParseExact(shareRideInfos[index].startAt, "yyyy-MM-ddTHH:mm:ss.fffZ", null, System.Globalization.DateTimeStyles.RoundtripKind).ToLocalTime();
        UnityEngine.Debug.Log("Parsed DateTime: " + subjectSTime.ToString());
        subjectSTime = subjectSTime.AddMinutes(-15);

        textStartTime.text = subjectSTime.ToString("MM月dd日 HH:mm") ?? "";
        // The image arrives through a callback after this method has moved on. The callback passes
        // crop, a 580×370 size and a temporary cache type, and sets the sprite only if both the
        // Image and the sprite are non-null.
        if(shareRideInfos[index].course.imageUrl != null && shareRideInfos[index].course.imageUrl != "")
        {
            Debug.Log("Get image here");

            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(
                shareRideInfos[index].course.imageUrl,
                (Sprite imgSprite, object[] @params) =>
                {
                    if (overviewImage != null && imgSprite != null)
                    {
                        // Set the sprite as the source of the Image component
                        overviewImage.sprite = imgSprite;
                    }
                },
                new object[] {ImageAction.CROP, 580, 370, CacheType.Temp}
            );
        }


        RuntimeData.courseInfo.shareRideId = shareRideInfos[index].id.ToString();
        RuntimeData.courseInfo.Overview = shareRideInfos[index].course.overview;
        RuntimeData.courseInfo.ID = shareRideInfos[index].course.id.ToString();
        RuntimeData.courseInfo.StreamVideo = shareRideInfos[index].course.streamVideo;
        textVideoTime.text = MyUtils.ConvertSecoundToTime(shareRideInfos[index].course.videoTime);
        Debug.Log("Video time is: " + shareRideInfos[index].course.videoTime);
        var values = "";
        float v = shareRideInfos[index].course.totalDistance / 1000f;
        values = v.ToString("N2");
        // Here the units " km" and " °" are added to the distance and average slope.
        textDistance.text = values == "" ? "0 km" : values + " km";
        Debug.Log("distance is: "+ shareRideInfos[index].course.totalDistance / 1000f);
        values = shareRideInfos[index].course.slopeAverage.ToString();
        if (shareRideInfos[index].course.slopeAverage > 0) values = "+" + values;
        textSlope.text = values == "" ? "0 °" : values + " °";
        Debug.Log("Slope is: " + shareRideInfos[index].course.slopeAverage);
        values = shareRideInfos[index].course.slopeMax.ToString();
        if (shareRideInfos[index].course.slopeMax > 0) values = "+" + values;
        textSlopeMax.text = values == "" ? "0" : values;
        RuntimeData.courseInfo.StreamVideo = shareRideInfos[index].course.streamVideo;

        Debug.Log(RuntimeData.courseInfo.PlaceList.Count);
        RuntimeData.courseInfo.listResolution = shareRideInfos[index].course.resolutions != null ? shareRideInfos[index].course.resolutions.ToList() : new List<Resolution>();

        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }


        currentGhostSelectItem?.UnSelect();
        currentGhostSelectItem = null;
        ghostInfoSelected?.SetActive(false);
        // In share-ride mode the second scroll lists registered players, so the player selection
        // is cleared as well.
        currentPlayerSelectItem?.UnSelect();
        currentPlayerSelectItem = null;
        GetPlayers(shareRideInfos[index].id).Forget();
        selectedLogo = scroll.ListItems[index];
        selectedLogo.Select();
        if (AppConfig.USE_MAP_BOX)
        {
            mapbox.OnCreateDataVideoSuccess();
        }
        else
        {
            map.OnCreateDataVideoSuccess();
        }
        
    }

    /// <summary>
    /// Unlike the other loads, musicId must be non-null here or ToList throws.
    /// </summary>
    protected virtual async UniTask LoadTraining(int index)
    {
        // Unlike the other loads, this only sets the name, overview, id, video, resolutions and
        // sounds. It loads no ghosts, and it always redraws through mapbox whatever USE_MAP_BOX
        // says.
        RuntimeData.courseInfo = await DownloadCourseInfo(trainingsInfos[index].mapUrl);
        Debug.LogError(JsonUtility.ToJson(RuntimeData.courseInfo));

        RuntimeData.courseInfo.Name = trainingsInfos[index].name;
        textName.text = trainingsInfos[index].name;
        textContent.text = trainingsInfos[index].overview;
        RuntimeData.courseInfo.Overview = trainingsInfos[index].overview;
        RuntimeData.courseInfo.ID = trainingsInfos[index].id.ToString();
        RuntimeData.courseInfo.StreamVideo = trainingsInfos[index].streamVideo;
        RuntimeData.courseInfo.listResolution = trainingsInfos[index].resolutions != null ? trainingsInfos[index].resolutions.ToList() : new List<Resolution>();
        RuntimeData.courseInfo.listIdSound = trainingsInfos[index].musicId.ToList();
        textVideoTime.text = MyUtils.ConvertSecoundToTime(trainingsInfos[index].videoTime);
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }

        // The row must already exist in scroll.ListItems, or the indexer throws.
        selectedLogo = scroll.ListItems[index];
        selectedLogo.Select();

        mapbox.OnCreateDataVideoSuccess();
    }

    /// <summary>
    /// Creates the download screen once under the child canvas and reuses it after that. On each
    /// open it refreshes the screen from the current courseInfo and registers it with
    /// notificationDetection.
    /// </summary>
    protected virtual void ShowDownloadScreen()
    {
        if (!downloadScreen)
        {
            downloadScreen = Instantiate(downloadScreenPrefab, GetComponentInChildren<Canvas>().transform);
        }

        downloadScreen.SetupScreen(RuntimeData.courseInfo, null);
        downloadScreen.gameObject.SetActive(true);
        notificationDetection.downloadScreen = downloadScreen;
    }

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Hides this screen and asks ScreenManager to show the home screen.
    /// </summary>
    public virtual void OnBackBtnClick()
    {
        Debug.LogError("Click Back Button");
        gameObject.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenHomeScreen(true);
    }
    

    /// <summary>
    /// Builds one empty ItemDataBase per free-ride course, because rows read their data by index
    /// and not from the item. It then shows the first course. An empty freeRideInfos makes
    /// LoadCourse(0) throw.
    /// </summary>
    public void InitData()
    {
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }

        List<ItemDataBase> list = new List<ItemDataBase>();

        foreach (var VARIABLE in freeRideInfos)
        {
            list.Add(new ItemDataBase());
        }

        scroll.Initialize(list);

        LoadCourse(0).Forget();
    }

    /// <summary>
    /// Works like InitData, but for shareRideInfos, and shows the first share ride.
    /// </summary>
    public void ShareRideInitData()
    {
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }

        List<ItemDataBase> list = new List<ItemDataBase>();

        foreach (var VARIABLE in shareRideInfos)
        {
            list.Add(new ItemDataBase());
        }

        scroll.Initialize(list);

        LoadShareRideCourse(0).Forget();
    }

    /// <summary>
    /// Rebuilds the rows for the current shareRideInfos without loading any ride, so the detail
    /// panel keeps showing the previous selection.
    /// </summary>
    public void ShareRideRefreshData()
    {
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }

        List<ItemDataBase> list = new List<ItemDataBase>();

        foreach (var VARIABLE in shareRideInfos)
        {
            list.Add(new ItemDataBase());
        }

        scroll.Initialize(list);
    }

    /// <summary>
    /// dataList only sets the row count. Row content and LoadCourse still read the screen's own
    /// lists, so the two should have the same length.
    /// </summary>
    public void InitData(List<Course> dataList)
    {
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }

        List<ItemDataBase> list = new List<ItemDataBase>();

        dataList.ForEach(course => list.Add(new ItemDataBase()));

        scroll.Initialize(list);

        LoadCourse(0).Forget();
    }

    /// <summary>
    /// The same applies here: dataList only sets the row count, and the content comes from
    /// shareRideInfos.
    /// </summary>
    public void ShareRideInitData(List<ShareRideCourse> dataList)
    {
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }

        List<ItemDataBase> list = new List<ItemDataBase>();

        dataList.ForEach(course => list.Add(new ItemDataBase()));

        scroll.Initialize(list);

        LoadShareRideCourse(0).Forget();
    }

    #endregion

    /// <summary>
    /// Fetches the URL as text and deserializes it with Newtonsoft into CourseData. It returns that
    /// object's CourseInfo, or null when the body deserializes to null, such as the body "null".
    /// </summary>
    protected async UniTask<CourseInfo> DownloadCourseInfo(string url)
    {
        var result = await UniRx.ObservableUnityWebRequest.GetAsObservable(url);
        var course = JsonConvert.DeserializeObject<CourseData>(result);
        if (course == null) return null;
        return course.CourseInfo;
    }

    /// <summary>
    /// Requests the best results and the pro ghosts at the same time. It then splits the best
    /// results into leaderboard ghosts and NPCs and shows the leaderboard in scrollGhost.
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

        async UniTask LoadGhostPro()
        {
            var result = await Courses.GetGhost(courseId);
            ghostPro = result;
        }

        // The local functions write into the captured arrays, so both are set only after WhenAll
        // completes.
        await UniTask.WhenAll(LoadUserGhost(), LoadGhostPro());
        Debug.LogError($"GetBestResult: {userGhost.Length}");
        m_bestResultList.Clear();
        // If the current user appears anywhere in the results, four entries go to the leaderboard,
        // otherwise three. With 10 results including the user, entries 0–3 become leaderboard
        // ghosts and entries 4–6 become NPCs.
        var userCount = userGhost.FirstOrDefault(x => x.userId == RuntimeData.user.info.userId) != null ? 4 : 3;
        // Take runs before OrderBy, so the API's order decides which entries are chosen. Only
        // those chosen entries are then sorted by time.
        m_bestResultList.AddRange(userGhost.Take(userCount)
            .OrderBy(x => x.time)
            .Select(x => new GhostData<ResultGame>(x.id, x, x.playerName)));
        // Pro ghosts follow the user ghosts in the list, in the order they arrived.
        m_bestResultList.AddRange(ghostPro.Select(x => new GhostData<GhostInfo>(x.id, x, x.displayName)));
        m_npcList.Clear();
        // time is cast to int, which drops any fractional part.
        m_npcList.AddRange(userGhost.Skip(userCount).Take(3).Select(x => new GhostInfo
        {
            id = x.id,
            name = x.playerName,
            time = (int) x.time
        }));
        Debug.LogError("npc_list: " + JsonConvert.SerializeObject(m_npcList));
        scrollGhost.Initialize(m_bestResultList);
    }
    
    /// <summary>
    /// Loads the players registered for a share ride into m_sharePlayerList and builds one
    /// placeholder row per player in scrollGhost. WhenAll on a single task is the same as awaiting
    /// it directly.
    /// </summary>
    private async UniTask GetPlayers(int courseId)
    {
        PlayerInfo[] sharePlayer = null;

        async UniTask LoadSharePlayer()
        {
            var results = await Courses.GetShareRidePlayer(courseId);
            sharePlayer = results;
        }

        await UniTask.WhenAll(LoadSharePlayer());
        m_sharePlayerList.Clear();
        for (int i = 0; i < sharePlayer.Length; i++)
         {
             m_sharePlayerList.Add(new UserInfo()
             {
                 nickname = sharePlayer[i].nickname,
                 iconUrl = sharePlayer[i].iconUrl,
                 registerAt = sharePlayer[i].registerAt,
                 userId = sharePlayer[i].playerId,
             });
         }
         
         var items = new List<ItemDataBase>();
         foreach (var player in sharePlayer)
         {
             items.Add(new ItemDataBase());
         }
         // scrollGhost is reused here, so in share-ride mode it lists players instead of ghosts.
         scrollGhost.Initialize(items);
        
    }
}
