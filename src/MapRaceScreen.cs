/*
 * Drives a race-selection screen. On enable it drops any room connection and cached player data,
 * listens for the room-ready event, and loads the race list and the user's registrations from the
 * server, leaving out races that have already ended. The register and cancel buttons call the
 * server, then fetch registrations again to decide which button shows. Update swaps in the
 * spectator button once the focused race has started. The spectator button connects to a game
 * room, and when that room reports ready, the player's garage choices are stored and the game
 * scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Networking;
using static Networking.Api;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;

public class MapRaceScreen : EventMapScreen
{
    [SerializeField] GameObject loading;
    [SerializeField] private Button BackToHome;

    void OnEnable()
    {
        // Room and player data are cleared before subscribing, so the next room-ready event comes
        // from a fresh connection.
        Disconnect();
        RoomManager.OnGameRoomReady += OnGameRoomReady;
        GetRacesInfo().Forget();
    }

    void OnDisable()
    {
        // Unsubscribing stops a later room-ready event from starting JoinGame on this disabled
        // screen.
        RoomManager.OnGameRoomReady -= OnGameRoomReady;
    }

    private void Disconnect()
    {
        RoomManager.Disconnect();
        PlayerManager.Instance.ClearData();
    }

    void OnGameRoomReady()
    {
        Debug.Log("CONNECT SERVER SUCCESS!");
        StartCoroutine(JoinGame());
    }

    private IEnumerator JoinGame()
    {
        yield return new WaitForSeconds(1f);
        
        PlayerManager.Instance.IndexAvatarLocal = RuntimeData.user.info.garage.useAvatarId;
        PlayerManager.Instance.IndexBicycleLocal = RuntimeData.user.info.garage.useBicycleId;
        PlayerManager.Instance.BicycleColorLocal = RuntimeData.user.info.garage.bicycleFrameColor;
        PlayerManager.Instance.BikerGender = RuntimeData.user.info.gender;

        // Garage choices are kept both on PlayerManager and in PlayerPrefs, and Save writes the
        // prefs out before the scene changes.
        PlayerPrefs.SetInt("SELECTED_AVATAR", RuntimeData.user.info.garage.useAvatarId);
        PlayerPrefs.SetInt("SELECTED_BICYCLE", RuntimeData.user.info.garage.useBicycleId);
        PlayerPrefs.SetString("BICYCLE_COLOR", RuntimeData.user.info.garage.bicycleFrameColor);
        PlayerPrefs.Save();
        
        // READY goes to the room before GameScene replaces this scene.
        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString());
        SceneManager.LoadScene("GameScene");
    }

    protected override void Start()
    {
        base.Start();
        btnRegister.onClick.AddListener(() => { RegisterRace().Forget(); });
        btnCancelRegister.onClick.AddListener(() => { CancelRegister().Forget(); });
        btnSpectator.onClick.AddListener(() =>
        {
            // The focused course is saved as JSON under a path built from the persistent data
            // folder and the course id, before any connection is made.
            FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.curentFocusCourse.id), JsonUtility.ToJson(RuntimeData.curentFocusCourse));
            
            // The room name is the course id with a prefix; for example, id 12 gives "RACE_12".
            var courseId = "RACE_" + RuntimeData.curentFocusCourse.id;
            Debug.Log(RuntimeData.user.info.nickname);
            Debug.Log(RuntimeData.user.info.userId);

            // These shared values are set before QuickConnect so that code running after the
            // connection sees them.
            RuntimeData.user.type = 1;
            RoomManager.mode = 3;
            BLEManager.Instance.IsDemo = true;
            var createOptions = new Dictionary<string, object>
            {
                { "name", RuntimeData.user.info.nickname },
                { "userId", RuntimeData.user.info.userId },
                { "clientType", "SPECTATOR" }
            };
            
            RoomManager.QuickConnect(courseId, createOptions, Room.GAME_ROOM);
            
            // The loading overlay stays up until the room-ready event loads GameScene.
            loading.SetActive(true);
        });
        
        BackToHome.onClick.AddListener(() => { SceneManager.LoadScene("HomeScene"); });
    }

    private void Update()
    {
        // Runs every frame, but does nothing until a course is focused.
        if (RuntimeData.curentFocusCourse == null) return;
        // Before the start time the comparison is negative, so only the spectator button is hidden
        // and the register buttons are left to RegisteredRaces. From the start time on, the
        // spectator button shows and both register buttons are hidden on every frame.
        if (CompareDate() < 0)
        {
            btnSpectator.gameObject.SetActive(false);
            return;
        }

        btnSpectator.gameObject.SetActive(true);
        btnCancelRegister.gameObject.SetActive(false);
        btnRegister.gameObject.SetActive(false);
    }

    protected override void CreateOneItem(UIScrollItemBase item)
    {
        base.CreateOneItem(item);
        UIItemListEvent eventItem = (UIItemListEvent) item;
        var myIndex = eventItem.MyIndex;
        // Each item is labelled from the races entry at the item's own index.
        eventItem.SetButton(races[myIndex].name, races[myIndex].ratingStar.Value);
    }

    protected override void OnClickItem(int index)
    {
        base.OnClickItem(index);
        LoadRace(index).Forget();
    }

    /// <summary>
    /// Gives a negative result before the focused course's start date, zero at it and positive
    /// after; only the current time is converted to UTC before the compare.
    /// </summary>
    private int CompareDate()
    {
        DateTime currentTime = WorldTimeAPI.Instance.GetCurrentDateTime();

        var startDate = WorldTimeAPI.Instance.ParseDateTime(RuntimeData.curentFocusCourse.startDate);

        return DateTime.Compare(currentTime.ToUniversalTime(), startDate); // Compare GMT 0
    }

    public async UniTask GetCourseCount()
    {
        var count = await Courses.GetCourseCount();
        // A count of zero counts as a failure, and the earlier courseCount is kept.
        if (count != 0)
        {
            RuntimeData.courseCount = count;
        }
        else
        {
            Debug.LogError("Can't get COURSE COUNT");
        }
    }

    private async UniTask GetRacesInfo()
    {
        await GetCourseCount();
        var courses = await Race.GetRaces();
        if (courses != null)
        {
            // Ended races are dropped before storing, and registrations are fetched without
            // waiting for them.
            RuntimeData.raceInfos = CheckRaceEnd(courses);
            GetRegisteredRaces().Forget();
        }
        else
        {
            Debug.LogError("Can't get Races");
        }

        // The home button shows only when no race is left to list.
        BackToHome.gameObject.SetActive(RuntimeData.raceInfos.Length == 0);

        // Runs even when the race fetch returned null, so it works from whatever raceInfos already
        // held.
        RaceInitData();
    }

    private async UniTask GetRegisteredRaces()
    {
        var courses = await Race.GetRegisteredRaces();
        if (courses != null)
        {
            RuntimeData.registeredRaces = courses;
            // A JoinButtonCheck must exist in the scene for this call.
            FindObjectOfType<JoinButtonCheck>().CheckEventSetJoinButton();
        }
        else
        {
            Debug.LogError("Can't get RegisteredEvents");
        }
    }

    /// <summary>
    /// Keeps each race whose end date is now or later; a race ending exactly now gives Compare 0
    /// and is kept.
    /// </summary>
    private Course[] CheckRaceEnd(Course[] events)
    {
        var newEvents = new List<Course>();
        var current = WorldTimeAPI.Instance.GetCurrentDateTime().ToUniversalTime();
        foreach (var eventInfo in events)
        {
            var endDate = WorldTimeAPI.Instance.ParseDateTime(eventInfo.endDate);
            var result = DateTime.Compare(current, endDate);
            if (result <= 0)
            {
                newEvents.Add(eventInfo);
            }
        }

        return newEvents.ToArray();
    }

    private async UniTask RegisterRace()
    {
        var registerInfo = new PostRegisterCourseRequest.PostObject()
        {
            CourseId = RuntimeData.curentFocusCourse.id,
        };

        // Only the success flag is used; the second result is discarded.
        var (isSuccessful, _) = await Race.RegisterRace(registerInfo);
        if (isSuccessful)
        {
            Debug.Log("Register Successfully");
            // The buttons are switched at once, and RegisteredRaces sets them again from the
            // server list when it finishes.
            CheckRegisteredRace();
            btnRegister.gameObject.SetActive(false);
            btnCancelRegister.gameObject.SetActive(true);
        }
        else
        {
            Debug.Log("Register Failed");
        }
    }

    public void CheckRegisteredRace()
    {
        RegisteredRaces().Forget();
    }

    private async UniTask RegisteredRaces()
    {
        var courses = await Race.GetRegisteredRaces();
        if (courses != null)
        {
            RuntimeData.registeredRaces = courses;
            if (HasRegistered(courses))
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
        var registerInfo = new PostRegisterCourseRequest.PostObject()
        {
            CourseId = RuntimeData.curentFocusCourse.id,
        };

        var (isSuccessful, _) = await Race.CancelRegisterRace(registerInfo);
        if (isSuccessful)
        {
            Debug.Log("Cancel Register Successfully");
            CheckRegisteredRace();
            btnRegister.gameObject.SetActive(true);
            btnCancelRegister.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("Register Failed");
        }
    }

    /// <summary>
    /// Linear search by id against the focused course; an empty array gives false.
    /// </summary>
    private bool HasRegistered(Course[] infos)
    {
        foreach (var info in infos)
        {
            if (info.id == RuntimeData.curentFocusCourse.id)
            {
                return true;
            }
        }

        return false;
    }
}
