/*
 * Shows a scrollable list of event or race courses on a map screen. For the chosen course it fills
 * in the name, overview, start date and player count, and enables or greys out registration.
 * EventInitData or RaceInitData copies the course list from RuntimeData, rebuilds the scroll items
 * and loads entry 0. Loading a course downloads its course info JSON into RuntimeData.courseInfo,
 * overlays fields from the course record, then highlights the matching list item. The download
 * button opens one reused DownloadScreen for RuntimeData.courseInfo, and subclasses override the
 * virtual item hooks.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UniRx;
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using static jp.co.galvivio.Application.RoomManagement.WorldRoom;
using static Networking.Api;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class EventMapScreen : MonoBehaviour
{
  [SerializeField] protected NotificationDetection notificationDetection;
  /// <summary>
  /// Reads straight from shared RuntimeData, so it reflects whichever course LoadEvent or LoadRace
  /// stored last.
  /// </summary>
  public CourseInfo CourseInfoData => RuntimeData.courseInfo;
  public List<Course> events;
  public List<Course> races;

  [SerializeField] protected Text textName;
  [SerializeField] protected Text textContent;
  [SerializeField] protected Text textStartDate;
  [SerializeField] protected Text textNumberPlayer;
  [SerializeField] protected UIScrollBase scroll;
  [SerializeField] protected OnlineMapsComponent map;
  [SerializeField] protected DownloadScreen downloadScreenPrefab;
  [SerializeField] protected CaptureScreen capture;

  [SerializeField] protected Button btnDownload;
  [SerializeField] protected Button btnRegister;
  [SerializeField] protected Button btnCancelRegister;
  [SerializeField] protected Button btnSpectator;
  protected DownloadScreen downloadScreen;
  protected UIScrollItemBase selectedLogo;
  private MapEventScreen mapEventScreen;
  private MapRaceScreen mapRaceScreen;

  /// <summary>
  /// Finds the notification, event and race screens in the scene. LoadEvent and LoadRace call the
  /// event and race screens after loading, and ShowDownloadScreen hands the download screen to the
  /// notification component.
  /// </summary>
  protected virtual void Start()
  {
    notificationDetection = FindObjectOfType<NotificationDetection>();
    mapEventScreen = FindObjectOfType<MapEventScreen>();
    mapRaceScreen = FindObjectOfType<MapRaceScreen>();
    GetComponentInChildren<Canvas>().sortingOrder = -1;
    btnDownload.onClick.AddListener(ShowDownloadScreen);
    scroll.OnCreateOneItem = CreateOneItem;
    scroll.OnClickOneItem = OnClickItem;
  }

  /// <summary>
  /// The base versions of the item hooks only log; derived screens supply item content and click
  /// handling.
  /// </summary>
  protected virtual void CreateOneItem(UIScrollItemBase item)
  {
    Debug.Log("CreateOneItem");
  }

  protected virtual void OnClickItem(int index)
  {
    Debug.Log("OnClickItem");
  }

  /// <summary>
  /// Sets the focused course, then awaits the course info from the course's map URL. The field
  /// overrides below depend on that download having replaced RuntimeData.courseInfo.
  /// </summary>
  protected virtual async UniTask LoadEvent(int index)
  {
    Debug.Log("LoadEvent");
    RuntimeData.curentFocusCourse = events[index];
    RuntimeData.courseInfo = await DownloadCourseInfo(events[index].mapUrl);
    textName.text = events[index].name;
    textContent.text = events[index].overview;
    DateTime startDate = WorldTimeAPI.Instance.ParseDateTime(events[index].startDate);
    string time = startDate.TimeOfDay.ToString();
    string colorAndSize = "<size=12><color=#C8C8C8>";
    // Builds the start date from the year, month and day values separated by smaller grey labels.
    // The time string drops its last three characters, so a TimeOfDay of 14:30:00 shows as 14:30.
    textStartDate.text =
      $"{colorAndSize}開催日:</color></size> {startDate.Year}{colorAndSize}年</color></size>{startDate.Month}{colorAndSize}月</color></size>{startDate.Day}{colorAndSize}日</color></size>{time.Substring(0, time.Length - 3)}";
    RuntimeData.courseInfo.Overview = events[index].overview;
    // The course record's id becomes the info's ID, which names the local video file checked below
    // and the file DownloadScreen saves to.
    RuntimeData.courseInfo.ID = events[index].id.ToString();
    RuntimeData.courseInfo.StreamVideo = events[index].streamVideo;
    // A missing local video is only logged, and loading continues.
    if (!File.Exists(string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID)))
      Debug.LogError("No video with path " + string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID) + " exist");
    var countPlayer = await Courses.GetReservedCount(events[index].id);

    // Registration closes once the reserved count reaches playerNumber: with playerNumber 20, a
    // count of 20 disables and greys the button, while 19 leaves it enabled and white.
    if (countPlayer >= events[index].playerNumber)
    {
      btnRegister.interactable = false;
      btnRegister.GetComponent<Image>().color = Color.gray;
      btnRegister.GetComponentInChildren<Text>(true).color = Color.gray;
    }
    else
    {
      btnRegister.interactable = true;
      btnRegister.GetComponent<Image>().color = Color.white;
      btnRegister.GetComponentInChildren<Text>(true).color = Color.white;
    }

    // The displayed total is reservedPlayerNumber, a field separate from the playerNumber used for
    // the register check above.
    textNumberPlayer.text =
      $"{colorAndSize}現在のプレイヤー数</color></size> {countPlayer} {colorAndSize}/{events[index].reservedPlayerNumber}人</color></size> ";

    // Runs after curentFocusCourse and courseInfo have been updated, so the event screen checks
    // registration against the new course.
    mapEventScreen.CheckRegisteredEvent();

    // Moves the highlight to the loaded item so only one list item is selected.
    if (selectedLogo != null) selectedLogo.UnSelect();

    selectedLogo = scroll.ListItems[index];
    selectedLogo.Select();
    map.OnCreateDataVideoSuccess();
  }

  /// <summary>
  /// Same steps as LoadEvent, but reads from races and asks the race screen to re-check
  /// registration.
  /// </summary>
  protected virtual async UniTask LoadRace(int index)
  {
    Debug.Log("LoadRace");
    RuntimeData.curentFocusCourse = races[index];
    RuntimeData.courseInfo = await DownloadCourseInfo(races[index].mapUrl);
    textName.text = races[index].name;
    textContent.text = races[index].overview;
    var startDate = WorldTimeAPI.Instance.ParseDateTime(races[index].startDate);
    string time = startDate.TimeOfDay.ToString();
    string colorAndSize = "<size=12><color=#C8C8C8>";
    textStartDate.text =
      $"{colorAndSize}開催日:</color></size> {startDate.Year}{colorAndSize}年</color></size>{startDate.Month}{colorAndSize}月</color></size>{startDate.Day}{colorAndSize}日</color></size>{time.Substring(0, time.Length - 3)}";
    RuntimeData.courseInfo.Overview = races[index].overview;
    RuntimeData.courseInfo.Overview = races[index].overview;
    RuntimeData.courseInfo.ID = races[index].id.ToString();
    RuntimeData.courseInfo.StreamVideo = races[index].streamVideo;
    if (!File.Exists(string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID)))
      Debug.LogError("No video with path " + string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID) + " exist");
    var countPlayer = await Courses.GetReservedCount(races[index].id);

    if (countPlayer >= races[index].playerNumber)
    {
      btnRegister.interactable = false;
      btnRegister.GetComponent<Image>().color = Color.gray;
      btnRegister.GetComponentInChildren<Text>(true).color = Color.gray;
    }
    else
    {
      btnRegister.interactable = true;
      btnRegister.GetComponent<Image>().color = Color.white;
      btnRegister.GetComponentInChildren<Text>(true).color = Color.white;
    }

    textNumberPlayer.text =
      $"{colorAndSize}現在のプレイヤー数</color></size> {countPlayer} {colorAndSize}/{races[index].reservedPlayerNumber}人</color></size> ";

    mapRaceScreen.CheckRegisteredRace();

    if (selectedLogo != null) selectedLogo.UnSelect();

    selectedLogo = scroll.ListItems[index];
    selectedLogo.Select();
    map.OnCreateDataVideoSuccess();
  }

  protected virtual void ShowDownloadScreen()
  {
    // Created once under this screen's canvas and reused on later clicks; each opening re-runs
    // SetupScreen with the current course info.
    if (!downloadScreen)
      downloadScreen = Instantiate(downloadScreenPrefab, GetComponentInChildren<Canvas>().transform);

    downloadScreen.SetupScreen(RuntimeData.courseInfo, null);
    downloadScreen.gameObject.SetActive(true);
    notificationDetection.downloadScreen = downloadScreen;
  }

  public void EventInitData()
  {
    // Destroys the old item objects and clears the list before Initialize, so rows from a previous
    // event or race list don't remain.
    foreach (var item in scroll.ListItems) Destroy(item.gameObject);

    scroll.ListItems.Clear();

    Debug.Log("EventInitData");
    map.SetMapListener();
    // A new list holding RuntimeData.eventInfos' elements, so the indices LoadEvent uses refer to
    // this snapshot.
    events = new List<Course>(RuntimeData.eventInfos);
    var temp = new List<ItemDataBase>();
    foreach (var course in events) temp.Add(new ItemDataBase());

    scroll.Initialize(temp);

    // Loads the first event in the background without awaiting it.
    LoadEvent(0).Forget();
  }

  public void RaceInitData()
  {
    foreach (var item in scroll.ListItems) Destroy(item.gameObject);

    scroll.ListItems.Clear();
    Debug.Log("RaceInitData");
    map.SetMapListener();
    // Same rebuild as EventInitData, using the race list and LoadRace.
    races = new List<Course>(RuntimeData.raceInfos);
    var temp = new List<ItemDataBase>();
    foreach (var course in races) temp.Add(new ItemDataBase());

    scroll.Initialize(temp);
    LoadRace(0).Forget();
  }

  async UniTask<CourseInfo> DownloadCourseInfo(string url)
  {
    Debug.Log("DownloadCourseInfo");

    // Fetches the JSON text with a GET request and parses it with JsonUtility; a null parse result
    // gives null instead of a CourseInfo.
    var json = await UniRx.ObservableUnityWebRequest.GetAsObservable(url).GetAwaiter();
    var courseData = JsonUtility.FromJson<CourseData>(json);
    return courseData?.CourseInfo;
  }
}
