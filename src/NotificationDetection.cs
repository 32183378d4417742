/*
 * Reacts to server notifications raised by `RoomManager`'s `WorldRoom` while the component is
 * enabled, choosing what to do by the notification type string. Course changes refresh the course
 * count. Event or race "open" notices for a registered course show the panel, start its animation
 * and timer, download course info in the background and wire the demo and join buttons. The
 * handlers store the parsed course in `RuntimeData.curentFocusCourse`, and the join methods read
 * that shared field. A join therefore uses whichever course the latest notification set, and
 * builds the game room ID from its id.
 */
using UnityEngine;
using jp.co.galvivio.Application.RoomManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using UniRx.Async;
using UniRx;
using UnityEngine.Networking;

public class NotificationDetection : MonoBehaviour
{
 
    [SerializeField] Button BtnStartRace;
    [SerializeField] Button BtnStartDevice;
    [SerializeField] GameObject loading;
    [SerializeField] Text overviewText;
    [SerializeField] GameObject eventScreen;
    [SerializeField] GameObject raceScreen;
    [SerializeField] Button btnJoinEvent;
    [SerializeField] Button btnClose;
    [SerializeField] Text headerText;
    [SerializeField] Button btnDemo; 
    /// <summary>
    /// Hidden from the Inspector and may stay null; both join paths check for null before
    /// cancelling a download through it.
    /// </summary>
    [HideInInspector] public DownloadScreen downloadScreen;

    private void Start()
    {
        btnClose.onClick.AddListener(() =>
        {
            // A screen is deactivated only when its `CanvasGroup` alpha is exactly zero, so a
            // screen that is still visible stays active. The mode is reset to `NEARBY` either way.
            if (eventScreen.GetComponent<CanvasGroup>().alpha == 0f)
            {
                eventScreen.SetActive(false);
            }

            if (raceScreen.GetComponent<CanvasGroup>().alpha == 0f)
            {
                raceScreen.SetActive(false);
            }

            RoomManager.mode = Define.ROOMTYPE.NEARBY;
        });
    }

    private void OnEnable()
    {
        // Subscribes in `OnEnable` and unsubscribes in `OnDisable` as a pair, so re-enabling the
        // object never adds a second handler. `RoomManager.Instance` must already exist when this
        // runs.
        RoomManager.Instance.WorldRoom.OnRecivedNotification += ShowNotification;
    }

    private void OnDisable()
    {
        RoomManager.Instance.WorldRoom.OnRecivedNotification -= ShowNotification;
    }

    public void ShowNotification(Notification noti)
    {
        switch (noti.type)
        {
            case "COURSE_CREATE":
            case "COURSE_UPDATE":
            case "COURSE_DELETE":
                // The course count refresh is fire-and-forget, so this handler returns before it
                // finishes.
                FindObjectOfType<InitData>().GetCourseCount().Forget();
                break;
            case "EVENT_OPEN":
                // The focused course is replaced before the registration check, so an open notice
                // for an unregistered event still changes the course a later join would use.
                var c = ConvertToCourseInfo(noti.body);
                RuntimeData.curentFocusCourse = c;
                var eventList = RuntimeData.registeredEvents;
                // Only a course whose id matches a registered event shows the panel. The `break`
                // inside the match leaves this `for` loop, not the `switch`.
                for (int i = 0; i < eventList.Length; i++)
                {
                    var eventDetail = eventList[i];
                    if (eventDetail.id == c.id)
                    {
                        // A null overview is shown as an empty string.
                        overviewText.text = eventDetail.overview == null ? "" : eventDetail.overview;
                        GetComponent<Animator>().SetTrigger("In");
                        GetComponent<Timer>().TimerOn = true;
                        // The download is not awaited, so the buttons are wired and clickable
                        // before `RuntimeData.courseInfo` holds this course's data.
                        LoadCourseData(c).Forget();
                        
                        // Besides wiring the second button pair, this call also sets the mode to
                        // 2.
                        BtnAddListener(noti);
                        btnDemo.gameObject.SetActive(true);
                        btnJoinEvent.gameObject.SetActive(true);
                        
                        // Old listeners are cleared before new ones are added. Without this,
                        // repeated notifications would stack handlers, and one click would join
                        // several times.
                        btnDemo.onClick.RemoveAllListeners();
                        btnJoinEvent.onClick.RemoveAllListeners();

                        btnDemo.onClick.AddListener(() => {
                            RoomManager.mode = 2;
                            OnJoinEventDemo();
                        });

                        btnJoinEvent.onClick.AddListener(
                            () =>
                        {
                            RoomManager.mode = 2;
                            OnJoinEventRoom();
                        });

                        // Joining with real devices needs at least one connected BLE device. The
                        // demo button stays usable without one.
                        btnJoinEvent.interactable = BLEManager.Instance.connectedDevices.Count > 0;
                        headerText.text = "イベントが始まる通知";
                        
                        break;
                    }
                }
                break;
            case "EVENT_START":
                var c2 = ConvertToCourseInfo(noti.body);
                RuntimeData.curentFocusCourse = c2;
                var eventList2 = RuntimeData.registeredEvents;
                for (int i = 0; i < eventList2.Length; i++)
                {
                    if(eventList2[i].id == c2.id)
                    {
                        // A start notice for a registered event hides only the join button; the
                        // demo button stays visible.
                        btnJoinEvent.gameObject.SetActive(false);
                        break;
                    }
                }
                break;
            case "RACE_OPEN":
                var r = ConvertToCourseInfo(noti.body);
                RuntimeData.curentFocusCourse = r;
                var raceList = RuntimeData.registeredRaces;
                for (int i = 0; i < raceList.Length; i++)
                {
                    var raceDetail = raceList[i];
                    if (raceDetail.id == r.id)
                    {
                        overviewText.text = raceDetail.overview == null ? "" : raceDetail.overview;

                        GetComponent<Animator>().SetTrigger("In");
                        GetComponent<Timer>().TimerOn = true;

                        LoadCourseData(r).Forget();
                       
                        BtnAddListener(noti);

                        btnDemo.gameObject.SetActive(true);
                        btnDemo.onClick.RemoveAllListeners();

                        btnJoinEvent.gameObject.SetActive(true);
                        btnJoinEvent.onClick.RemoveAllListeners();
                        btnDemo.onClick.AddListener(() => {
                            RoomManager.mode = 3;
                            OnJoinRaceDemo();
                        });

                        btnJoinEvent.onClick.AddListener(() => {
                            RoomManager.mode = 3;
                            OnJoinRaceRoom();
                        });

                        btnJoinEvent.interactable = BLEManager.Instance.connectedDevices.Count > 0;
                        headerText.text = "レースが始まる通知";

                        break;
                    }
                }
                break;
            case "RACE_START":
                var ra = ConvertToCourseInfo(noti.body);
                RuntimeData.curentFocusCourse = ra;
                var eventList3 = RuntimeData.registeredRaces;
                for (int i = 0; i < eventList3.Length; i++)
                {
                    if (eventList3[i].id == ra.id)
                    {
                        btnJoinEvent.gameObject.SetActive(false);
                        break;
                    }
                }
                break;
            case "SHARE_RIDE_UPDATE":
                var model = ConvertToSRCourseInfo(noti.body);
                // The `?.` makes this a no-op when no `MapFreeRideScreen` exists in the scene.
                FindObjectOfType<MapFreeRideScreen>()?.ShareRideRefreshData();
                break;
            default:
                // Any type not listed above is only logged, together with its raw body.
                Debug.LogError("Notification not handled" + "\nNotification_type: " + noti.type + " || Notification_body: " + noti.body);
                break;
        }
    }

    /// <summary>
    /// Sets the focused course again, then awaits the downloaded course info. It then overlays the
    /// overview, id and stream video taken from the notification's course onto that info.
    /// </summary>
    protected virtual async UniTask LoadCourseData(Course noti)
    {
        Debug.Log("LoadCourseData");
        RuntimeData.curentFocusCourse = noti;
      
        RuntimeData.courseInfo = await DownloadCourseInfo(noti.mapUrl);

        RuntimeData.courseInfo.Overview = noti.overview;
        RuntimeData.courseInfo.ID = noti.id.ToString();
        RuntimeData.courseInfo.StreamVideo = noti.streamVideo;
        
        // Only checks for the local video at the path built from `persistentDataPath` and the
        // course ID, and logs when it is missing. Nothing is downloaded here.
        if (!File.Exists(string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID)))
            Debug.LogError("No video with path " + string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID) + " exist");
    }

    private async UniTask<CourseInfo> DownloadCourseInfo(string url)
    {
        Debug.Log("DownloadCourseInfo");
        // Awaits a single GET request, then parses the text as a `CourseData` wrapper.
        string json = await ObservableUnityWebRequest.GetAsObservable(url);
        var obj = JsonUtility.FromJson<CourseData>(json);
        
        return obj?.CourseInfo;
    }

    /// <summary>
    /// Wires the second button pair with the same mapping as the panel buttons: `BtnStartRace` goes
    /// to the demo join and `BtnStartDevice` to the device join. For any other type, the listeners
    /// are only cleared.
    /// </summary>
    private void BtnAddListener(Notification noti)
    {
        BtnStartRace.onClick.RemoveAllListeners();
        BtnStartDevice.onClick.RemoveAllListeners();
        if (string.Equals(noti.type, "EVENT_OPEN"))
        {
            RoomManager.mode = 2;
            BtnStartRace.onClick.AddListener(OnJoinEventDemo);
            BtnStartDevice.onClick.AddListener(OnJoinEventRoom);
        }
        else if (string.Equals(noti.type, "RACE_OPEN"))
        {
            RoomManager.mode = 3;
            BtnStartRace.onClick.AddListener(OnJoinRaceDemo);
            BtnStartDevice.onClick.AddListener(OnJoinRaceRoom);
        }

        // Uses the same BLE rule as the join button: a device start needs a connected device.
        BtnStartDevice.interactable = BLEManager.Instance.connectedDevices.Count > 0;

    }

    private Course ConvertToCourseInfo(string noti)
    {
        return JsonUtility.FromJson<Course>(noti);
    }

    private ShareRideCourse ConvertToSRCourseInfo(string noti)
    {
        return JsonUtility.FromJson<ShareRideCourse>(noti);
    }

    public void OnJoinEventDemo()
    {
        // `IsDemo` is set before the shared join path runs, so the room join sees the chosen mode.
        BLEManager.Instance.IsDemo = true;
        eventRoomJoin();
    }

    public void OnJoinEventRoom()
    {
        BLEManager.Instance.IsDemo = false;
        eventRoomJoin();
    }

    void eventRoomJoin()
    {
        // An active file download is cancelled before the event screen is shown and the room is
        // joined.
        if (downloadScreen != null && downloadScreen.isDownloading)
        {
            downloadScreen.CancelDownloadFile();
        }
        eventScreen.SetActive(true);
      
        //save event datas
        FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.curentFocusCourse.id), JsonUtility.ToJson(RuntimeData.curentFocusCourse));

        // For example, course id 42 gives room "EVENT_42". The race path would give "RACE_42" for
        // the same id, so events and races never share a room.
        var roomID = "EVENT_" + RuntimeData.curentFocusCourse.id.ToString();
        Debug.Log(RuntimeData.user.info.nickname);
        Debug.Log(RuntimeData.user.info.userId);
        Debug.LogError("WARNING PLAY JOIN THE GAME!");
        // The user joins as a player: type 0 here, and `clientType` "PLAYER" in the connect
        // options.
        RuntimeData.user.type = 0;
        var options = new Dictionary<string, object>
        {
            { "name", RuntimeData.user.info.nickname },
            { "userId", RuntimeData.user.info.userId },
            { "clientType", "PLAYER" }
        };

        // The loading overlay is switched on after the connect call, and nothing in this method
        // turns it off.
        RoomManager.QuickConnect(roomID, options, Room.GAME_ROOM);
        loading.SetActive(true);
    }

    public void OnJoinRaceDemo()
    {
        BLEManager.Instance.IsDemo = true;
        raceRoomJoin();
    }

    public void OnJoinRaceRoom()
    {
        BLEManager.Instance.IsDemo = false;
        raceRoomJoin();
    }

    /// <summary>
    /// Mirrors `eventRoomJoin`, but shows the race screen and uses the "RACE_" room prefix.
    /// </summary>
    void raceRoomJoin()
    {
        if (downloadScreen != null && downloadScreen.isDownloading)
        {
            downloadScreen.CancelDownloadFile();
        }

        raceScreen.SetActive(true);

        //save event datas
        FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.curentFocusCourse.id), JsonUtility.ToJson(RuntimeData.curentFocusCourse));

        var roomID = "RACE_" + RuntimeData.curentFocusCourse.id.ToString();
        Debug.Log(RuntimeData.user.info.nickname);
        Debug.Log(RuntimeData.user.info.userId);
        RuntimeData.user.type = 0;
        var options = new Dictionary<string, object>
        {
            { "name", RuntimeData.user.info.nickname },
            { "userId", RuntimeData.user.info.userId },
            { "clientType", "PLAYER" }
        };

        RoomManager.QuickConnect(roomID, options, Room.GAME_ROOM);
        loading.SetActive(true);
    }
}
