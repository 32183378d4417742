/*
 * Drives an event map screen that lists upcoming events and lets the user register, cancel, or
 * spectate the focused one. On enable it drops any room connection, subscribes to room-ready
 * notifications, and loads the course count, events and registrations from the API. Events that
 * have already ended are removed before the list is built. Each frame, the focused course's start
 * time decides whether the spectator button or the register/cancel buttons show. Spectating
 * connects to a room named after the course; when the room reports ready, JoinGame stores the
 * garage choices, sends READY and loads the game scene.
 */
using System.Collections;
using System.Collections.Generic;
using RBLib.ExtensionMethods;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx.Async;

using jp.co.galvivio.Application.RoomManagement;
using LucidSight.ColyseusSDK;

public class MapEventScreen : EventMapScreen
{
    [SerializeField] GameObject loading;
    [SerializeField] Button BackToHome;
    void OnEnable()
    {
        // Runs before subscribing, so each enable starts with no room and cleared player data.
        Disconnect();
        RoomManager.OnGameRoomReady += OnGameRoomReady;
        GetEventsInfo().Forget();
    }
    void OnDisable()
    {
        // Pairs with the subscription in OnEnable; without it a disabled screen would still start
        // JoinGame on a later room-ready event.
        RoomManager.OnGameRoomReady -= OnGameRoomReady;
    }
    void Disconnect()
    {
        RoomManager.Disconnect();
        PlayerManager.Instance.ClearData();
    }
    void OnGameRoomReady()
    {
        Debug.Log("CONNECT SERVER SUCCESS!");
        StartCoroutine(JoinGame());
    }
    IEnumerator JoinGame()
    {
        yield return new WaitForSeconds(1);
        // Garage choices go into both PlayerManager and PlayerPrefs before READY is sent, so they
        // are in place when GameScene loads.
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

    protected override void Start()
    {
        base.Start();
        btnRegister.onClick.AddListener(() => RegisterEvent().Forget());
        btnCancelRegister.onClick.AddListener(() => CancelRegister().Forget());
        btnSpectator.onClick.AddListener(() =>
        {
            // Saves the serialized course info to a path built from the persistent data path and
            // the course id.
            FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.curentFocusCourse.id), JsonUtility.ToJson(RuntimeData.courseInfo));
            // For a course id of 42 the room id is "EVENT_42".
            var roomId = "EVENT_" + RuntimeData.curentFocusCourse.id;
            Debug.Log(RuntimeData.user.info.nickname);
            Debug.Log(RuntimeData.user.info.userId);
            RuntimeData.user.type = Networking.Api.ClientType.SERVER;
            RoomManager.mode = (int)CourseMode.Spectator;
            BLEManager.Instance.IsDemo = true;
            Dictionary<string, object> options = new Dictionary<string, object>();
            options.Add("name", RuntimeData.user.info.nickname);
            options.Add("userId", RuntimeData.user.info.userId);
            options.Add("clientType", "SPECTATOR");
            // The game scene is not loaded here; it loads from OnGameRoomReady once the room is
            // ready, and until then the loading object stays visible.
            RoomManager.QuickConnect(roomId, options, Room.GAME_ROOM);
            loading.SetActive(true);
        });
        BackToHome.onClick.AddListener(() =>
        {
            SceneManager.LoadScene("HomeScene");
        });
    }
    private void Update()
    {
        // With no course focused there is nothing to compare, and CompareDate would dereference a
        // null course.
        if (RuntimeData.curentFocusCourse == null) return;
        // A negative result means the current time is before the start, so only the spectator
        // button is hidden. From the start onward, spectating is the only choice. Because this
        // runs every frame, it overrides any button changes that register or cancel make after the
        // start.
        if (CompareDate() < 0)
        {
            btnSpectator.gameObject.SetActive(false);
        }
        else
        {
            btnSpectator.gameObject.SetActive(true);
            btnCancelRegister.gameObject.SetActive(false);
            btnRegister.gameObject.SetActive(false);
        }
    }
    protected override void CreateOneItem(UIScrollItemBase item)
    {
        base.CreateOneItem(item);

        // The cast assumes every item is a UIItemListEventImage, and MyIndex must be a valid index
        // into events.
        UIItemListEventImage itembase = (UIItemListEventImage)item;
        //Setting Index
        int indexItem = itembase.MyIndex;

        itembase.SetButton(this.events[indexItem].imageUrl);
    }

    protected override void OnClickItem(int index)
    {
        base.OnClickItem(index);
        LoadEvent(index).Forget();
    }

    private int CompareDate()
    {
        var curDate = WorldTimeAPI.Instance.GetCurrentDateTime();
        var start = WorldTimeAPI.Instance.ParseDateTime(RuntimeData.curentFocusCourse.startDate);
        // The current time is converted to UTC before the compare. The result is negative, zero or
        // positive as now is before, at or after the start.
        return System.DateTime.Compare(curDate.ToUniversalTime(), start);
    }

    public async UniTask GetCourseCount()
    {
        // to get courseCount
        int courseCount = await Networking.Api.Courses.GetCourseCount();
        // A count of zero is treated as a failure and leaves the previous RuntimeData.courseCount
        // in place.
        if (courseCount != 0)
        {
            RuntimeData.courseCount = courseCount;
        }
        else
        {
            Debug.LogError("Can't get COURSE COUNT");
        }
    }

    private async UniTask GetEventsInfo()
    {
        // Awaited first so the course count is set before the events are fetched.
        await GetCourseCount();
        // to get courses
        Course[] infos = await Networking.Api.Event.GetEvents();
        if (infos != null)
        {
            RuntimeData.eventInfos = CheckEventEnd(infos);
            // Not awaited, so EventInitData builds the list before registrations arrive;
            // JoinButtonCheck is updated when they do.
            GetRegisteredEvents().Forget();
        }
        else
        {
            Debug.LogError("Can't get Events");
        }
        // The back button shows only when no current events remain.
        BackToHome.gameObject.SetActive(RuntimeData.eventInfos.Length == 0);
        EventInitData();
    }

    private async UniTask GetRegisteredEvents()
    {
        // to get registered courses
        Course[] infos = await Networking.Api.Event.GetRegisteredEvents();
        if (infos != null)
        {
            RuntimeData.registeredEvents = infos;
            // Passing true lets the search find an inactive JoinButtonCheck as well.
            FindObjectOfType<JoinButtonCheck>(true).CheckEventSetJoinButton();
        }
        else
        {
            Debug.LogError("Can't get RegisteredEvents");
        }
    }
    private Course[] CheckEventEnd(Course[] events)
    {
        List<Course> eventList = new List<Course>();
        var curDate = WorldTimeAPI.Instance.GetCurrentDateTime().ToUniversalTime();

        foreach (var item in events)
        {
            var endDate = WorldTimeAPI.Instance.ParseDateTime(item.endDate);
            // Keeps events whose end is now or later; an event that ends exactly now is still
            // listed.
            if (System.DateTime.Compare(curDate, endDate) <= 0)
            {
                eventList.Add(item);
            }
        }
        return eventList.ToArray();
    }

    private async UniTask RegisterEvent()
    {
        PostRegisterCourseRequest.PostObject postObject = new PostRegisterCourseRequest.PostObject()
        {
            CourseId = RuntimeData.curentFocusCourse.id
        };
        var res = await Networking.Api.Event.RegisterEvent(postObject);
        // Item1 is the success flag of the response.
        if (res.Item1)
        {
            Debug.Log("Register Successfully");
            // The buttons flip at once, and the registration refetch started here may set them
            // again when it completes.
            CheckRegisteredEvent();
            btnRegister.gameObject.SetActive(false);
            btnCancelRegister.gameObject.SetActive(true);
        }
        else
        {
            Debug.Log("Register Failed");
        }
    }

    public void CheckRegisteredEvent()
    {
        RegisteredEvents().Forget();
    }
    private async UniTask RegisteredEvents()
    {
        var infos = await Networking.Api.Event.GetRegisteredEvents();
        if (infos != null)
        {
            RuntimeData.registeredEvents = infos;
            // Whether the focused course is among the returned registrations decides which of the
            // two buttons is shown.
            if (HasRegistered(infos))
            {
                btnRegister.gameObject.SetActive(false);
                btnCancelRegister.gameObject.SetActive(true);
            }
            else
            {
                btnRegister.gameObject.SetActive(true);
                btnCancelRegister.gameObject.SetActive(false);
            }
        }
    }
    private async UniTask CancelRegister()
    {
        PostRegisterCourseRequest.PostObject postObject = new PostRegisterCourseRequest.PostObject()
        {
            CourseId = RuntimeData.curentFocusCourse.id
        };
        var res = await Networking.Api.Event.CancelRegisterEvent(postObject);
        if (res.Item1)
        {
            Debug.Log("Cancel Register Successfully");
            // As with registering, the buttons flip immediately, and the refetch may correct them
            // once the server's list arrives.
            CheckRegisteredEvent();
            btnRegister.gameObject.SetActive(true);
            btnCancelRegister.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("Register Failed");
        }
    }
    private bool HasRegistered(Course[] infos)
    {
        foreach (var item in infos)
        {
            // Matches by id against the focused course, returning on the first match.
            if (item.id == RuntimeData.curentFocusCourse.id) return true;
        }
        return false;
    }
}
