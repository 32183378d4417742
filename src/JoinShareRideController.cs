/*
 * Drives the waiting panel for a scheduled share ride. It fills the course details, fetches the
 * registered riders into a scroll list and listens to lobby room events until the ride starts or
 * the user leaves. Each rider's status label shows preparing, ready or waiting for entry, taken
 * from the lobby's live player data. A ready toggle sends READY or UNDO_READY to the lobby and
 * locks the other buttons. When the lobby countdown reaches zero, a ready rider connects to the
 * game room and a rider who is not ready is sent out of the panel. ShowPanelJoinSR must run first,
 * because it resets the state and subscribes the handlers that HideJoinPanel and OnDisable later
 * remove.
 */
using Event;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using jp.co.galvivio.Application.RoomManagement.Lobby;
using Mapbox.Json;

public class JoinShareRideController : MonoBehaviour
{
    [SerializeField] GameObject mainPanel;

    [Header("Course Info")]
    [SerializeField] Text txtCourseTitle;
    [SerializeField] Text txtCourseDescription;
    [SerializeField] Text txtCourseName;
    [SerializeField] Text txtHostName;
    [SerializeField] Text txtStartTime;
    [SerializeField] Image courseImage;
    [SerializeField] Text txtVideoTime;
    [SerializeField] Text txtDistance;
    [SerializeField] Text txtSlope;

    [SerializeField] Button btnReturn;
    [SerializeField] Button btnCancel;
    [SerializeField] Button btnReady;
    [SerializeField] Button btnEdit;

    [SerializeField] Button btnPlayer;
    [SerializeField] Button btnGarage;
    [SerializeField] Button btnDevice;
    [SerializeField] GameObject loading;

    /// <summary>
    /// Its ListItems are read by index in step with m_sharePlayerList, so the two must be rebuilt
    /// together.
    /// </summary>
    [SerializeField] UIScrollBase scroll;
    [SerializeField] Text txtListPlayer;
    [SerializeField] Text txtCounter;
    [SerializeField] Button btnShowCourseDes;

    /// <summary>
    /// Registered riders, with the host at index 0 and the others after. Index i here is the data
    /// for scroll.ListItems[i].
    /// </summary>
    protected List<UserInfo> m_sharePlayerList = new List<UserInfo>();
    /// <summary>
    /// Lobby players keyed by sessionId. OnPlayerJoin adds non-members to it, and UpdatePlayerReady
    /// replaces it with the lobby's whole dictionary.
    /// </summary>
    Dictionary<string, LobbyPlayer> joinedPlayers = new Dictionary<string, LobbyPlayer>();

    void Start()
    {
        btnCancel.onClick.AddListener(OnCancelBtnClick);
        btnReturn.onClick.AddListener(OnReturnBtnClick);
        
        btnReady.onClick.AddListener(OnReadyBtnClick);
        btnEdit.onClick.AddListener(OnEditShareRide);

        // Subscribing OnCreateItem here means every later scroll.Initialize call in GetPlayers
        // builds its rows through that handler.
        scroll.HideAll();
        scroll.OnCreateOneItem += OnCreateItem;
    }

    /// <summary>
    /// Fills one row from m_sharePlayerList at the row's own index, so that list must already hold
    /// the new data when scroll.Initialize runs.
    /// </summary>
    private void OnCreateItem(UIScrollItemBase item)
    {
        UIItemListPlayer listPlayerItem = (UIItemListPlayer)item;
        int idex = listPlayerItem.MyIndex;
        listPlayerItem.SetupPlayer(m_sharePlayerList[idex].nickname, m_sharePlayerList[idex].iconId, m_sharePlayerList[idex].iconUrl);
        Debug.Log("icon url is: " + m_sharePlayerList[idex].iconUrl + "name " + m_sharePlayerList[idex].nickname);

        // Moving the host's row to the first sibling keeps it on top even if the layout order
        // differs from the list order.
        if (m_sharePlayerList[idex].userId == RuntimeData.currentFocusShareRide.hostId)
        {
            listPlayerItem.transform.SetAsFirstSibling();
        }

        if (m_sharePlayerList[idex].userId == RuntimeData.user.info.userId)
        {
            listPlayerItem.ShowHighLight();
        }
        listPlayerItem.DisableButton();
        // Child 2 of a row is its status label, which the join, leave and update handlers rewrite
        // by the same child index.
        item.transform.GetChild(2).gameObject.SetActive(true);
    }

    /// <summary>
    /// The host is asked to confirm deleting the whole ride, and any other user is asked to confirm
    /// leaving it. Both paths hide the panel only after their API call returns.
    /// </summary>
    private void OnCancelBtnClick()
    {
        if (RuntimeData.user.info.userId == RuntimeData.currentFocusShareRide.hostId)
        {
            UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "このシェアライドを削除します。よろしいでしょうか？", () =>
            {
                DeleteSR().Forget();
            }).SetTitle("");
        }
        else
        {
            UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "シェアライドを削除します。", () =>
            {
                CancelRegisterSR().Forget();
            }).SetTitle("");
        }
    }

    /// <summary>
    /// If LeaveShareRide throws, HideJoinPanel is not reached and the panel stays open.
    /// </summary>
    async UniTask CancelRegisterSR()
    {
        await Networking.Api.ShareRide.LeaveShareRide(RuntimeData.currentFocusShareRide.id);
        HideJoinPanel();
    }

    async UniTask DeleteSR()
    {
        await Networking.Api.ShareRide.DeleteShareRide(RuntimeData.currentFocusShareRide.id);
        HideJoinPanel();
    }

    /// <summary>
    /// Hides this panel while the edit panel is open. The callback given to ShowPanelEditSR shows
    /// it again when editing ends.
    /// </summary>
    private void OnEditShareRide()
    {
        Debug.Log("EDIT CLICKED");
        mainPanel.SetActive(false);
        FindObjectOfType<CreateShareRideController>().ShowPanelEditSR(() => {
            mainPanel.SetActive(true);
        });
    }

    bool isReady = false;
    /// <summary>
    /// Runs before isReady is flipped. If isReady is false, the READY message is sent and every
    /// other button gets interactable = false, which locks the user in. If isReady is true,
    /// UNDO_READY is sent and the buttons are unlocked again.
    /// </summary>
    private void OnReadyBtnClick()
    {
        if (isReady)
        {
            RoomManager.Instance.LobbyRoom.Send("UNDO_READY", new { });
            btnReady.GetComponentInChildren<Text>().text = "準備完了";
        }
        else
        {
            RoomManager.Instance.LobbyRoom.Send("READY", new { });
            btnReady.GetComponentInChildren<Text>().text = "解除";
        }

        btnCancel.interactable = isReady;
        btnEdit.interactable = isReady;
        btnReturn.interactable = isReady;
        btnPlayer.interactable = isReady;
        btnGarage.interactable = isReady;
        btnDevice.interactable = isReady;

        isReady = !isReady;
    }

    /// <summary>
    /// Makes the countdown's zero branch run once per ShowPanelJoinSR.
    /// </summary>
    bool _iStarted = false;
    /// <summary>
    /// Called only by name through Invoke in ShowCountDown, so renaming this method would break the
    /// start without a compile error.
    /// </summary>
    void ShareRideStart()
    {

        BLEManager.Instance.IsDemo = false;
        joinRoom();
    }

    public bool hasDownloadCourse = false;
    public UnityAction OnShowDownload;
    private void CheckDownLoad()
    {
        if (!hasDownloadCourse)
        {
            UIPopupYesNo popupNoDownload = UIPopupManager.CreatePopupByName<UIPopupBase>("PopupYesNo", "コースのデータをダウンロードしておくと、ライド中の景色がきれいになります。", null) as UIPopupYesNo;
            popupNoDownload.SetMessageAlignment(TextAnchor.MiddleLeft);
            popupNoDownload.OnClickYesCB = () =>
            {
                BLEManager.Instance.IsDemo = false;
                joinRoom();
            };

            popupNoDownload.OnClickNoCB = () =>
            {
                OnShowDownload?.Invoke();
            };

            popupNoDownload.SetTitle("お知らせ");
            popupNoDownload.SetTextButtonYes("ライドスタート");
            popupNoDownload.SetTextButtonNo("ダウンロード");
        }
        else
        {
            BLEManager.Instance.IsDemo = false;
            joinRoom();
        }
    }

    /// <summary>
    /// Saves the current course info as JSON to a path built from persistentDataPath and the course
    /// ID, then quick-connects to the ride's game room as a PLAYER client and shows the loading
    /// overlay.
    /// </summary>
    private void joinRoom()
    {
        FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID), JsonConvert.SerializeObject(RuntimeData.courseInfo));
        // The room name is derived from the share ride ID; with ID 42 it is SHARE_RIDE_42.
        string roomName = "SHARE_RIDE_" + RuntimeData.currentFocusShareRide.id;
        Debug.Log(RuntimeData.user.info.nickname);
        Debug.Log(RuntimeData.user.info.userId);
        RuntimeData.user.type = Networking.Api.ClientType.PLAYER;
        var options = new Dictionary<string, object>() {
                    { "name", RuntimeData.user.info.nickname},
                    { "userId", RuntimeData.user.info.userId},
                    { "clientType", "PLAYER" }
                };
        RoomManager.QuickConnect(roomName, options, Room.GAME_ROOM);

        loading.SetActive(true);
        RoomManager.mode = 6;
    }

    /// <summary>
    /// Fetches the ride's riders and rebuilds the whole scroll list from them, so every row object
    /// is new after each call.
    /// </summary>
    async UniTask GetPlayers(int courseId)
    {
        PlayerInfo[] sharePlayer = null;

        async UniTask LoadSharePlayer()
        {
            sharePlayer = await Networking.Api.Courses.GetShareRidePlayer(courseId);
        }

        await UniTask.WhenAll(LoadSharePlayer());

        m_sharePlayerList.Clear();

        // If no fetched rider has the host's ID, this blank PlayerInfo is what goes into slot 0.
        PlayerInfo playerInfo = new PlayerInfo();
        foreach (var item in sharePlayer)
        {
            if (item.playerId == RuntimeData.currentFocusShareRide.hostId)
            {
                playerInfo = item;
            }
        }
        m_sharePlayerList.Add(new UserInfo
        {
            nickname = playerInfo.nickname,
            iconId = playerInfo.iconId,
            userId = playerInfo.playerId,
            iconUrl = playerInfo.iconUrl,
        });

        // Adds the rest in API order and skips the host, who already holds index 0.
        for (int i = 0; i < sharePlayer.Length; i++)
        {
            if (sharePlayer[i].playerId != RuntimeData.currentFocusShareRide.hostId)
            {
                m_sharePlayerList.Add(new UserInfo
                {
                    nickname = sharePlayer[i].nickname,
                    iconId = sharePlayer[i].iconId,
                    userId = sharePlayer[i].playerId,
                    iconUrl = sharePlayer[i].iconUrl,
                });
            }
        }

        // One placeholder per list entry, the host's slot included. OnCreateItem takes the real
        // data from m_sharePlayerList by index.
        var dataItems = new List<ItemDataBase>();

        foreach (var item in m_sharePlayerList)
        {
            dataItems.Add(new ItemDataBase());
        }

        // Old rows are destroyed and the list cleared before Initialize, so rows from an earlier
        // fetch do not stay.
        scroll.ListItems.ForEach(item =>
        {
            Destroy(item.gameObject);
        });
        scroll.ListItems.Clear();
        scroll.Initialize(dataItems);
        // The count is the fetched array length, shown against the ride's maxPlayer, for example
        // 3/8.
        txtListPlayer.text = $"参加予約者一覧 ({sharePlayer.Length}/{RuntimeData.currentFocusShareRide.maxPlayer})";
    }

    private void OnReturnBtnClick()
    {
        HideJoinPanel();
    }

    /// <summary>
    /// Entry point each time the panel is opened for RuntimeData.currentFocusShareRide. It
    /// refreshes the course info and the rider list, resets the ready state, sets the host or guest
    /// version of the buttons and subscribes the lobby handlers.
    /// </summary>
    public void ShowPanelJoinSR()
    {
        mainPanel.SetActive(true);
        InitCoursesInfo();
        // Each ride shown starts not started, not reminded and not ready, with its buttons unlocked.
        _iStarted = false;
        _isNotify = false;
        isReady = false;
        btnReady.GetComponentInChildren<Text>().text = "準備完了";
        btnReady.interactable = btnCancel.interactable = btnEdit.interactable = btnReturn.interactable = true;
        btnPlayer.interactable = btnGarage.interactable = btnDevice.interactable = true;

        if(RuntimeData.user.info.userId == RuntimeData.currentFocusShareRide.hostId)
        {
            btnEdit.gameObject.SetActive(true);
            btnCancel.GetComponentInChildren<Text>().text = "ライド中止";
        }
        else
        {
            btnEdit.gameObject.SetActive(false);
            btnCancel.GetComponentInChildren<Text>().text = "参加取り消し";
        }

        // LeaveLobby removes these handlers, so they do not build up over repeated shows.
        RoomManager.Instance.LobbyRoom.OnLobbyCountDown += ShowCountDown;
        RoomManager.Instance.LobbyRoom.OnPlayerJoinSR += OnPlayerJoin;
        RoomManager.Instance.LobbyRoom.OnPlayerLeaveSR += OnPlayerLeave;
        RoomManager.Instance.LobbyRoom.OnUpdatePlayerState += UpdatePlayerReady;
        RoomManager.Instance.LobbyRoom.OnCancelCourse += OnCancelCourse;
    }

    private void OnCancelCourse()
    {
        HideJoinPanel();
    }

    /// <summary>
    /// For a registered rider, only the status label is set to preparing. Anyone else is recorded
    /// in joinedPlayers and the list is fetched again.
    /// </summary>
    private void OnPlayerJoin(LobbyPlayer player)
    {
        bool isMemberShare = false;
        for (int i = 0; i < m_sharePlayerList.Count; i++)
        {
            if (m_sharePlayerList[i].userId == player.userId)
            {
                isMemberShare = true;
                // Relies on row i still matching m_sharePlayerList[i], which GetPlayers keeps
                // true.
                scroll.ListItems[i].transform.GetChild(2).GetComponent<Text>().text = "準備中";
            }
        }
        
        if (!isMemberShare)
        {
            joinedPlayers.Add(player.sessionId, player);
            UpdateListPlayer(joinedPlayers).Forget();
        }
    }

    private void OnPlayerLeave(LobbyPlayer player)
    {
        UpdatePlayerLeave(player).Forget();
    }

    /// <summary>
    /// First marks the leaver's row as waiting for entry, then fetches the list again. Only then
    /// does it test membership against the new list, so a rider who has unregistered is dropped
    /// from joinedPlayers.
    /// </summary>
    private async UniTask UpdatePlayerLeave(LobbyPlayer player)
    {
        UIScrollItemBase leftItem = null;
        for (int i = 0; i < m_sharePlayerList.Count; i++)
        {
            if (m_sharePlayerList[i].userId == player.userId)
            {
                Text x = scroll.ListItems[i].transform.GetChild(2).GetComponent<Text>();
                leftItem = scroll.ListItems[i];
                x.text = "入室待ち";
            }
        }

        await UpdateListPlayer(joinedPlayers);

        bool isMemberShare = false;

        for (int i = 0; i < m_sharePlayerList.Count; i++)
        {
            if (m_sharePlayerList[i].userId == player.userId)
            {
                isMemberShare = true;
                break;
            }
        }

        if (!isMemberShare)
        {
            joinedPlayers.Remove(player.sessionId);
            if (leftItem != null)
            {
                Destroy(leftItem.gameObject);
                scroll.ListItems.Remove(leftItem);
            }
        }
    }

    /// <summary>
    /// The lobby's dictionary becomes the one kept here, and all status labels are recomputed from
    /// it.
    /// </summary>
    private void UpdatePlayerReady(Dictionary<string, LobbyPlayer> listPlayer)
    {
        joinedPlayers = listPlayer;
        UpdateListPlayer(joinedPlayers).Forget();
    }

    /// <summary>
    /// After a new fetch, each rider's label comes from the lobby entry with the same userId. With
    /// isReady true the label reads ready, with an entry that is not ready it reads preparing, and
    /// with no entry it reads waiting for entry.
    /// </summary>
    private async UniTask UpdateListPlayer(Dictionary<string, LobbyPlayer> listPlayer)
    {
        await GetPlayers(RuntimeData.currentFocusShareRide.id);
        for (int i = 0; i < m_sharePlayerList.Count; i++)
        {
            Text x = scroll.ListItems[i].transform.GetChild(2).GetComponent<Text>();
            // With no match, FirstOrDefault gives a default KeyValuePair whose Value is null, so
            // the else branch is taken.
            var player = listPlayer.Where(x => x.Value.userId == m_sharePlayerList[i].userId).FirstOrDefault().Value;
            if(player != null)
            {
                x.text = player.isReady ? "準備完了" : "準備中";
            }
            else
            {
                x.text = "入室待ち";
            }
        }
    }

    bool _isNotify = false;
    /// <summary>
    /// Called with the remaining time in milliseconds. It formats the countdown, gates the ready
    /// button and handles both the start at zero and the one-off reminder.
    /// </summary>
    private void ShowCountDown(float time)
    {
        // 125000 ms gives f = 125, so minute = 125 / 60 = 2 and second = 5, shown as 02:05.
        float f = time / 1000;
        int minute = (int)f / 60;
        int second = (int)(f % 60);

        static string FormatTime(int data)
        {
            if (data >= 10)
                return $"{data}";
            else
                return $"0{data}";
        }

        txtCounter.text = FormatTime(minute) + ":" + FormatTime(second);

        // Ready can be toggled only while more than 60 s remain, so the ready state is fixed for
        // the last minute.
        btnReady.interactable = f > 60;

        // At zero a ready rider starts the ride and any other rider leaves. _iStarted keeps later
        // ticks at or below zero from doing this again.
        if (f <= 0 && !_iStarted)
        {
            _iStarted = true;
            if (isReady)
            {
                // The host starts at once and every other rider after 1.5 s.
                Invoke("ShareRideStart", RuntimeData.user.info.userId == RuntimeData.currentFocusShareRide.hostId ? 0 : 1.5f);
            }
            else
            {
                HideJoinPanel();
            }
        }

        // _isNotify limits the reminder to one popup per ride shown once 120 s or less remain.
        // It is skipped if the rider is already ready.
        if (f <= 120 && !_isNotify && !isReady)
        {
            _isNotify = true;
            UIPopupManager.CreatePopup<UIPopupBase>("まもなくライドを開始します。準備完了ボタンを押してください。").SetTitle("");
        }
    }

    /// <summary>
    /// Leaves the lobby before hiding, so no lobby event arrives for a hidden panel.
    /// </summary>
    private void HideJoinPanel()
    {
        LeaveLobby();
        mainPanel.SetActive(false);
    }

    /// <summary>
    /// Removes the handlers ShowPanelJoinSR added and then leaves the lobby room.
    /// </summary>
    private void LeaveLobby()
    {
        RoomManager.Instance.LobbyRoom.OnLobbyCountDown -= ShowCountDown;
        RoomManager.Instance.LobbyRoom.OnPlayerJoinSR -= OnPlayerJoin;
        RoomManager.Instance.LobbyRoom.OnPlayerLeaveSR -= OnPlayerLeave;
        RoomManager.Instance.LobbyRoom.OnUpdatePlayerState -= UpdatePlayerReady;
        RoomManager.LeaveLobby();
    }

    /// <summary>
    /// Disabling the component also leaves the lobby, so the lobby handlers do not outlive the
    /// panel.
    /// </summary>
    private void OnDisable()
    {
        LeaveLobby();
    }

    /// <summary>
    /// Fills the course labels from RuntimeData.currentFocusShareRide, starts the host name lookup,
    /// image load and rider fetch without waiting for them, and rebinds the overview button.
    /// </summary>
    public void InitCoursesInfo()
    { 
        var currentCourse = RuntimeData.currentFocusShareRide;
        txtCourseTitle.text = currentCourse.title ?? "";
        txtCourseDescription.text = currentCourse.description ?? "";
        txtCourseName.text = currentCourse.course.name ?? "";
        // The lookup runs in the background, and GetHostName later replaces the placeholder set
        // just below.
        GetHostName(currentCourse.hostId).Forget();
        txtHostName.text = "ホスト名 :";
        txtStartTime.text = DateTime.Parse(currentCourse.startAt).ToString("MM月dd日 HH:mm") ?? "";
        txtVideoTime.text = MyUtils.ConvertSecoundToTime(currentCourse.course.videoTime, true);
        txtDistance.text = currentCourse.course.totalDistance.ToString();
        txtSlope.text = currentCourse.course.slopeAverage.ToString();
        if (currentCourse.course.imageUrl != null && currentCourse.course.imageUrl != "")
        {
            Debug.Log("Get image here");
            // Loads the image cropped to 515 by 300 with a temporary cache. The callback checks
            // courseImage and the sprite for null because it may run after the label object is
            // gone.
            DownloadImageManager.Instance.LoadImage(currentCourse.course.imageUrl, (imgSprite, parameters) =>
            {
                if (courseImage != null && imgSprite != null)
                    courseImage.sprite = imgSprite;
            }, new object[]{ImageAction.CROP, 515, 300, CacheType.Temp});
        }

        // Clearing the listeners first stops repeated shows from stacking one overview popup per
        // show. The lambda captures the course of this show.
        btnShowCourseDes.onClick.RemoveAllListeners();
        btnShowCourseDes.onClick.AddListener(()=> {
            if (string.IsNullOrEmpty(currentCourse.course.overview)) return;
            UIPopupManager.CreatePopup<UIPopupBase>(currentCourse.course.overview).SetTitle("概要");
        });

        GetPlayers(currentCourse.id);
    }

    /// <summary>
    /// Shows the host's nickname if the search returns a user, and otherwise only the label prefix.
    /// </summary>
    async UniTask GetHostName(int hostId)
    {
        UserInfo user = await Networking.Api.User.SearchPlayerById(hostId);
        if (user != null) txtHostName.text = "ホスト名 : " + user.nickname;
        else txtHostName.text = "ホスト名 :";
    }
}
