/*
 * Drives a share-ride course detail panel. Start wires the back, tab and download buttons and the
 * join button. It also adds a pointer-click trigger so a non-interactable join button can explain
 * why it did nothing. The register button is shown only when RoomManager.mode is 6.
 * InitSRCourseDetail fills the course texts. OnEnable resets to the overview tab and copies the
 * controller's riders into m_sharePlayerList, which the participant scroll reads after sorting.
 * CheckButtonCondition sets the register and join state from RuntimeData.currentFocusShareRide,
 * re-checking every second while the start time is outside the join window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UniRx.Async;
using RBLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using jp.co.galvivio.Application.Ride;
using jp.co.galvivio.Application.RoomManagement;
using GalvivioApplication.Runtime.Interfaces;
using LucidSight.Tools;

public class SRCourseDetail : MonoBehaviour
{
    [SerializeField] protected NotificationDetection notificationDetection;
    [SerializeField] protected DownloadScreen        downloadScreen;
    [SerializeField] protected DownloadScreen        downloadScreenPrefab;
    [SerializeField] private GameObject panelOverview;
    [SerializeField] private GameObject panelMap;
    [SerializeField] private ScrollRect scrollSRDes;
    [SerializeField] private Image      hostAvatar;
    [SerializeField] private GameObject panelRegisterNotify;
    [SerializeField] private GameObject panelParticipant;
    [SerializeField] private GameObject playerInfoPanel;
    [SerializeField] private GameObject courseDescriptionPanel;

    [Header("Text")] [SerializeField] private Text courseDescription;

    [SerializeField] private Text courseName;
    [SerializeField] private Text courseTime;
    [SerializeField] private Text courseSlope;
    [SerializeField] private Text courseDistance;
    [SerializeField] private Text deadlineTime;
    [SerializeField] private Text hostName;
    [SerializeField] public  Text numberPlayer;
    [SerializeField] private Text SRCourseDes;

    [SerializeField] private Text playerName;
    [SerializeField] private Image playerAvatar;
    [SerializeField] private Text playerIntro;
    [SerializeField] private Text txtPlayerCount;

    [Header("Button")] [SerializeField] private Button buttonBack;
    [SerializeField]                    private Button buttonOverview;
    [SerializeField]                    private Button buttonIntro;
    [SerializeField]                    private Button buttonParticipant;

    [SerializeField] private GameObject markOverview;
    [SerializeField] private GameObject markIntro;
    [SerializeField] private GameObject markParticipant;

    [SerializeField] private Button btnDownload;
    [SerializeField] private Button btnRegister;
    [SerializeField] private Button btnJoin;

    [SerializeField]     private GameObject         markRegister;
    [SerializeField]     private Text               txtBtnRegister;
                         /// <summary>
                         /// Set by CheckButtonCondition. It is false when the user already holds 3
                         /// or more registrations, which makes a register click show the limit
                         /// popup instead.
                         /// </summary>
                         private bool               canRegister;
    [Header("Other")]  [SerializeField]     private MapFreeRideScreen  srController;
    [SerializeField]     public              UIScrollBase               scrollPlayer;
    [SerializeField]     private             PlayerInforSR              PlayerInforSr;
    [SerializeField]     private             GameObject                 mapSR;
    [Inject]           private readonly      UserRankLevelResolver      userRankLevelResolver;
    /// <summary>
    /// Rebuilt on each OnEnable and sorted before every scroll item is filled, so item indexes
    /// refer to the sorted order.
    /// </summary>
    protected                                List<ShareRidePlayer>      m_sharePlayerList = new List<ShareRidePlayer>();
    private                                  int                        maxlength = 30;
    public System.Action OnJoinLobbyClicked;
    /// <summary>
    /// True from a join click until the next CheckButtonCondition. While true, it stops
    /// OnHandleJoinClickWithoutRegister from reporting the join button's own disabled state as an
    /// error.
    /// </summary>
    private bool _isJoiningLobby = false;

    private void Start()
    {
        // Overrides any serialized reference with the first NotificationDetection found in the
        // scene.
        notificationDetection = FindObjectOfType<NotificationDetection>();

        buttonBack.onClick.AddListener(DisableDetailPanel);
        buttonOverview.onClick.AddListener(OnButtonOverviewClick);
        buttonIntro.onClick.AddListener(OnButtonIntroClick);
        buttonParticipant.onClick.AddListener(OnButtonParticipantClick);

        btnDownload.onClick.AddListener(ShowDownloadScreen);
        btnJoin.onClick.AddListener(() =>
        {
            _isJoiningLobby = true;
            // The button is disabled at once so a second click cannot start another join. It stays
            // disabled when the ride status check below fails.
            btnJoin.interactable = false;
            mapSR.SetActive(false);
            // A nonzero status shows an error popup and returns without invoking
            // OnJoinLobbyClicked.
            if (RuntimeData.currentFocusShareRide.status != 0)
            {
                var popup = UIPopupManager.CreatePopup<UIPopupBase>("シェアライドが解散されました。");
                if (popup != null)
                {
                    popup.SetTitle("エラー");
                }
                return;
            }

            OnJoinLobbyClicked?.Invoke();
        });

        // Button.onClick does not fire while the button is non-interactable, but an EventTrigger
        // PointerClick still does. This lets a click on a disabled join button show an
        // explanation.
        var trigger = btnJoin.AddComponent<EventTrigger>();
        var callback = new EventTrigger.TriggerEvent();
        callback.AddListener(dt =>
        {
            OnHandleJoinClickWithoutRegister();
        });

        trigger.triggers.Add(new EventTrigger.Entry
        {
            eventID = EventTriggerType.PointerClick,
            callback = callback
        });

        // Registration is offered only in mode 6; in other modes the register button is hidden and
        // gets no listener.
        if (RoomManager.mode == 6)
        {
            btnRegister.gameObject.SetActive(true);
            btnRegister.onClick.AddListener(OnClickRegisterSR);
        }
        else
        {
            btnRegister.gameObject.SetActive(false);
        }

        scrollPlayer.OnCreateOneItem     = CreateOneItemSharePlayer;
        scrollPlayer.OnClickOneScrollItem = OnClickItemPlayer;
    }

    public void OnHandleJoinClickWithoutRegister()
    {
        // Acts only when the button is disabled for a reason other than a join already in
        // progress.
        if (!btnJoin.interactable && !_isJoiningLobby)
        {
            // A user who has not registered is told to register. A registered user is told to
            // wait, because joining opens only within the 15-minute window set by
            // CheckButtonCondition.
            if (!RuntimeData.currentFocusShareRide.isUserJoined)
            {
                var popup = UIPopupManager.CreatePopup<UIPopupBase>("ライドに参加するには予約をしてください。");
                if (popup != null)
                {
                    popup.SetTitle("エラー");
                    popup.SetFont(33);
                }
            }
            else
            {
                Debug.LogError("Error: User is already joined but button is not interactable");
                var popup = UIPopupManager.CreatePopup<UIPopupBase>("ライド開始時間の15分前までお待ちください。");
                if (popup != null)
                {
                    popup.SetTitle("エラー");
                    popup.SetFont(33);
                }
            }
        }
    }

    private void OnEnable()
    {
        // The map is hidden again by the participant tab, by the join click and by
        // DisableDetailPanel.
        mapSR.SetActive(true);
        SetScreenDefault();
        scrollSRDes.verticalNormalizedPosition = 1f;
        // Built from the controller's list of riders each time the panel opens.
        m_sharePlayerList                      = srController.m_sharePlayerList.Select(x => new ShareRidePlayer { playerInfo = new RecordPlayerInfo { userId = x.userId, nickname = x.nickname, iconId = x.iconId, iconUrl = x.iconUrl, introduction = x.introduction }, shareRideInfo = x }).ToList();
    }

    /// <summary>
    /// Puts the panel on the overview tab. noFade switches panels instantly, and the default fades
    /// them in. The intro and participant panels are hidden in both cases.
    /// </summary>
    private void SetScreenDefault(bool noFade = false)
    {
        markOverview.SetActive(true);
        markIntro.SetActive(false);
        markParticipant.SetActive(false);
        if (noFade)
        {
            panelOverview.SetActive(true);
            panelMap.SetActive(true);   
        }
        else
        {
            StartCoroutine(
                FadeController.Instance.ScreenFadeIn(new GameObject[] {panelOverview, panelMap}));
        }

        courseDescriptionPanel.gameObject.SetActive(false);
        panelParticipant.SetActive(false);
    }

    /// <summary>
    /// Blanks every course text.
    /// </summary>
    public void ClearDetail()
    {
        courseDescription.text = "";
        courseName.text        = "";
        courseTime.text        = "";
        courseSlope.text       = "";
        courseDistance.text    = "";
        deadlineTime.text      = "";
        hostName.text          = "";
        numberPlayer.text      = "";
        SRCourseDes.text       = "";
    }

    public void InitSRCourseDetail(ShareRideCourse srCourse)
    {
        courseDescription.text = srCourse.course.overview;
        courseName.text        = srCourse.title;
        // Asks a TextScrollerController on the title's parent, if there is one, to refresh after
        // the title changes.
        courseName.transform.parent.GetComponent<TextScrollerController>()?.UpdateText();
        courseTime.text = MyUtils.ConvertSecoundToTime(srCourse.course.videoTime, true);
        string slopeType = srCourse.course.slopeType;
        // Known slope codes are mapped to display labels, and any other value is shown unchanged.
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
        courseDistance.text = MyUtils.FormatCourseLength(srCourse.course.totalDistance);
        // Deadline = startAt - 1 Min
        var time = DateTime.ParseExact(srCourse.startAt, "yyyy-MM-ddTHH:mm:ss.fffZ", null,
            DateTimeStyles.RoundtripKind);

        // The startAt string is read as UTC in the exact millisecond format and converted to local
        // time before the minute is subtracted. For example, a local start of 10:00 shows a
        // deadline of 09:59.
        time = time.ToLocalTime();
        time = time.AddMinutes(-1);
        
        deadlineTime.text = time.ToString("yyyy/MM/dd HH:mm");
        hostName.text     = srCourse.userHost.nickname;
        SRCourseDes.text  = srCourse.description;
    }

    /// <summary>
    /// Closes the panel. It cancels and hides an active download, waits for the controller's
    /// quick-load, then fades this panel out. The tabs are reset without a fade so the next open
    /// starts on the overview.
    /// </summary>
    public async void DisableDetailPanel()
    {
        if (downloadScreen.IsActive())
        {
            downloadScreen.CancelDownloadFile();
            downloadScreen.SetActive(false);
        }

        await srController.ShowQuickLoad();
        mapSR.SetActive(false);
        StartCoroutine(
            FadeController.Instance.ScreenFadeOut(gameObject));
        SetScreenDefault(true);
        srController.ShowMenuShareRide(true);
        // With no focused ride, CheckButtonCondition returns immediately.
        RuntimeData.currentFocusShareRide = null;
    }

    private void OnButtonOverviewClick()
    {

        // Clicking the tab that is already active does nothing.
        if (markOverview.activeSelf) return;

        // The overview and intro tabs show the map; the participant tab hides it.
        mapSR.SetActive(true);
        markOverview.SetActive(true);
        markIntro.SetActive(false);
        markParticipant.SetActive(false);

        StartCoroutine(
            FadeController.Instance.ScreenTransit(new GameObject[] {courseDescriptionPanel.gameObject, panelParticipant},
                new GameObject[] {panelOverview, panelMap}));
    }

    private void OnButtonIntroClick()
    {
        if (markIntro.activeSelf) return;
        mapSR.SetActive(true);
        markOverview.SetActive(false);
        markIntro.SetActive(true);
        markParticipant.SetActive(false);
        StartCoroutine(
            FadeController.Instance.ScreenTransit(new GameObject[] {panelOverview, panelParticipant},
                new GameObject[] {courseDescriptionPanel.gameObject, panelMap}));
    }

    private void OnButtonParticipantClick()
    {
        if (markParticipant.activeSelf) return;
        mapSR.SetActive(false);
        markOverview.SetActive(false);
        markIntro.SetActive(false);
        markParticipant.SetActive(true);
        StartCoroutine(
            FadeController.Instance.ScreenTransit(
                new GameObject[] {panelOverview, courseDescriptionPanel.gameObject, panelMap},
                new GameObject[] {panelParticipant}));
    }

    public void ShowRegisterSuccess()
    {
        StartCoroutine(
            FadeController.Instance.ScreenFadeIn(panelRegisterNotify));
    }

    /// <summary>
    /// Also called for the host's row when the participant list is filled, which puts the host's
    /// details and avatar in this panel.
    /// </summary>
    public void SetPlayerInfo(UIItemListPlayer playerItem)
    {
        playerName.text  =  playerItem.NickName;
        playerIntro.text =  playerItem.Intro;
        StartCoroutine(WaitForLoadAvatar(playerItem));
        playerInfoPanel.SetActive(true);
    }

    /// <summary>
    /// Reads AvatarSprite only after a fixed 0.5 s wait, so a sprite set later than that is not
    /// picked up. It also hides the controller's quick-load overlay.
    /// </summary>
    IEnumerator WaitForLoadAvatar(UIItemListPlayer playerItem)
    {
        yield return new WaitForSeconds(.5f);
        playerAvatar.sprite = playerItem.AvatarSprite;
        hostAvatar.sprite   = playerItem.AvatarSprite;
        StartCoroutine(srController.HideQuickLoad());
    }

    /// <summary>
    /// The download screen is created from the prefab on first use under this object's child
    /// Canvas, then reused.
    /// </summary>
    private void ShowDownloadScreen()
    {
        if (!downloadScreen)
        {
            downloadScreen = Instantiate(downloadScreenPrefab, GetComponentInChildren<Canvas>().transform);
        }

        downloadScreen.gameObject.SetActive(true);
        StartCoroutine(
            FadeController.Instance.ScreenFadeIn(downloadScreen.gameObject));
        downloadScreen.SetupScreen(RuntimeData.courseInfo);
        // Hands the current screen to NotificationDetection so it refers to the same instance.
        notificationDetection.downloadScreen = downloadScreen;
    }

    /// <summary>
    /// Fills one participant row. The list is re-sorted on every call, so MyIndex always indexes
    /// the registration-time order. The host and current-user flags are computed by comparing user
    /// ids.
    /// </summary>
    private void CreateOneItemSharePlayer(UIScrollItemBase item)
    {
        SortListPlayer();
        var itemPlayer = (UIItemListPlayer) item;
        var idx        = itemPlayer.MyIndex;
        itemPlayer.SetupPlayer(m_sharePlayerList[idx].playerInfo.userId, m_sharePlayerList[idx].playerInfo.nickname
             , m_sharePlayerList[idx].playerInfo.iconId, m_sharePlayerList[idx].playerInfo.iconUrl
             , m_sharePlayerList[idx].playerInfo.introduction
             , m_sharePlayerList[idx].playerInfo.userId == RuntimeData.currentFocusShareRide.hostId
             , m_sharePlayerList[idx].playerInfo.userId == RuntimeData.user.info.userId
        );
        if (m_sharePlayerList[idx].playerInfo.userId == RuntimeData.user.info.userId)
        {
            itemPlayer.ShowUserMask();
        }

        if (m_sharePlayerList[idx].playerInfo.userId == RuntimeData.currentFocusShareRide.hostId)
        {
            itemPlayer.ShowHostMask();
            SetPlayerInfo((UIItemListPlayer) item);
        }

        // Shows the number of riders against the ride's maximum, and is rewritten for every row.
        txtPlayerCount.text = $"参加者 {m_sharePlayerList.Count}/{RuntimeData.currentFocusShareRide.maxPlayer}";
        // Shows no rank icon when the player has no rank or a RankId of 0.
        itemPlayer.ShowPlayerRank(m_sharePlayerList[idx].playerInfo.rankPlayer == null ||
                                  m_sharePlayerList[idx].playerInfo.rankPlayer.RankId == 0
            ? null
            : userRankLevelResolver.GetRankSprite(m_sharePlayerList[idx].playerInfo.rankPlayer.RankId));
    }

    private void SortListPlayer()
    {
        var comparer = new SortRegistedTime();
        // Compares the riders' shareRideInfo entries with SortRegistedTime.
        m_sharePlayerList.Sort((a, b) => comparer.Compare(a.shareRideInfo, b.shareRideInfo));
    }

    private void OnClickItemPlayer(UIScrollItemBase item)
    {
        var itemPlayer = item as UIItemListPlayer;
        // The loading overlay stays up until GetPlayerInfor has shown the info panel.
        srController.loading.SetActive(true);
        StartCoroutine(FadeController.Instance.ScreenFadeIn(srController.loading));
        
        // Listeners are replaced rather than added, so each back press runs a single fade-out.
        PlayerInforSr.btnBack.onClick.RemoveAllListeners();
        PlayerInforSr.btnBack.onClick.AddListener(() =>
        {
            StartCoroutine(
                FadeController.Instance.ScreenFadeOut(PlayerInforSr.gameObject));
        });
        PlayerInforSr.SetImageAvatar( itemPlayer.AvatarSprite);
        GetPlayerInfor(itemPlayer.UserId).Forget();
    }

    /// <summary>
    /// Fills the info panel from a by-id search. The panel is activated at alpha 0 and made visible
    /// 0.2 s later, and only then is the loading overlay faded out and deactivated. A CanvasGroup
    /// is added if the panel lacks one.
    /// </summary>
    private async UniTask GetPlayerInfor(int userId)
    {
        var response = await Networking.Api.User.SearchPlayerById(userId);
        PlayerInforSr.SetInforPlayer(response);
        var screenCG = PlayerInforSr.gameObject.GetComponent<CanvasGroup>();
        if (screenCG == null)
        {
            screenCG = PlayerInforSr.gameObject.AddComponent<CanvasGroup>();
        }
        screenCG.alpha = 0;
        PlayerInforSr.gameObject.SetActive(true);
        await UniTask.Delay(TimeSpan.FromSeconds(.2));
        screenCG.alpha = 1;
        StartCoroutine(
            FadeController.Instance.ScreenFadeOut(srController.loading, isBlockClick: true));
        srController.loading.SetActive(false);
    }

    private void OnClickRegisterSR()
    {
        // An active markRegister means the user is already registered, so the click offers
        // cancellation behind a yes/no popup.
        if (markRegister.activeSelf)
        {
            Debug.Log($"cancel register now");
            UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "予約を取り消しますか？",
                () =>
                {
                    txtBtnRegister.text = "予約";
                    markRegister.SetActive(false);
                    srController.CancelRegisterSR().Forget();
                }).SetTitle("シェアライド予約 ");
        }
        else
        {
            // Blocked at the registration limit that CheckButtonCondition computed.
            if (!canRegister)
            {
                var popup = UIPopupManager.CreatePopup<UIPopupBase>(
                    "シェアライドは3つまで予約できます。\n新しく予約するときは既存の予約をキャンセルしてください。");
                popup.SetTitle("シェアライド予約上限");
                return;
            }

            // CheckRegisterConditions returns true when it has shown an error, and then nothing is
            // registered. Convert.ToDateTime parses startAt with the current culture.
            if (CheckRegisterConditions(Convert.ToDateTime(RuntimeData.currentFocusShareRide.startAt)))
            {
                return;
            }

            // The button and mark switch to the registered state before RegisterSR finishes,
            // because the request is not awaited.
            txtBtnRegister.text = "予約取り消し";
            markRegister.SetActive(true);
            srController.RegisterSR().Forget();
            ShowRegisterSuccess();
        }
    }

    /// <summary>
    /// Returns true and shows one error popup if the ride is full or fewer than 60 s remain. If
    /// both apply, the deadline message wins because it is assigned last. For example, 45 s before
    /// start is rejected.
    /// </summary>
    private bool CheckRegisterConditions(DateTime startAt)
    {
        var  msgError       = string.Empty;
        bool isShowPopError = false;
        var  remainSeconds  = startAt.ToUniversalTime() - DateTime.Now.ToUniversalTime();
        // Fullness is judged from the number of rows in the participant scroll.
        if (scrollPlayer.ListItems.Count >= RuntimeData.currentFocusShareRide.maxPlayer)
        {
            msgError       = "予約上限に達しています。";
            isShowPopError = true;
        }

        if (remainSeconds.TotalSeconds <= 60)
        {
            msgError       = "予約締切時間を過ぎています。";
            isShowPopError = true;
        }

        if (isShowPopError)
        {
            UIPopupManager.CreatePopup<UIPopupBase>(msgError).SetTitle("エラー");
        }

        return isShowPopError;
    }

    /// <summary>
    /// Sets the register and join buttons for the focused ride. Join is enabled only when the start
    /// is between 60 s and 900 s away. For example, 600 s away enables it. At 1200 s it stays
    /// disabled and the method reschedules itself after 1 s, and it keeps doing so while outside
    /// the window.
    /// </summary>
    public void CheckButtonCondition()
    {
        var shareRideId = RuntimeData.currentFocusShareRide;
        if (shareRideId == null) return;
        var targetEpoch = DateTime.Parse(shareRideId.startAt).ToLocalTime();
        var timePass = targetEpoch - DateTime.Now;
        Debug.Log($"____TEST CHECK BTN JOIN AND REGISTER");
        // The host is treated as already registered and cannot change registration from this
        // button.
        if (RuntimeData.user.info.userId == shareRideId.hostId)
        {
            Debug.Log($"____TEST HOST");
            txtBtnRegister.text     = "予約";
            markRegister.SetActive(true);
            btnRegister.interactable = false;
            var seconds = timePass.TotalSeconds;
            if (seconds <= 15 * 60 && seconds >= 60)
            {
                btnJoin.interactable = true;
            }
            else
            {
                btnJoin.interactable = false;
                Invoke(nameof(CheckButtonCondition), 1f);
            }
        }
        else
        {
            if (!shareRideId.isUserJoined)
            {
                Debug.Log($"____TEST OTHER NOT REGISTERED");
                btnJoin.interactable = false;
                // At 3 or more registrations the register button stays clickable, but canRegister
                // is false so OnClickRegisterSR shows the limit popup.
                if (RuntimeData.shareRideInfo.registedCount >= 3)
                {
                    txtBtnRegister.text = "予約";
                    btnRegister.interactable = true;
                    canRegister         = false;
                }
                else
                {
                    txtBtnRegister.text    = "予約";
                    btnRegister.interactable = true;
                    canRegister         = true;
                }

                markRegister.SetActive(false);
            }
            else
            {
                Debug.Log($"____TEST OTHER REGISTERED");
                // A registered non-host sees the cancel label and gets the same join window as the
                // host.
                txtBtnRegister.text     = "予約取り消し";
                btnRegister.interactable = true;
                markRegister.SetActive(true);
                var seconds = timePass.TotalSeconds;
                if (seconds <= 15 * 60 && seconds >= 60)
                {
                    btnJoin.interactable = true;
                }
                else
                {
                    btnJoin.interactable = false;
                    Invoke(nameof(CheckButtonCondition), 1f);
                }
            }
        }

        // Clears the join-in-progress flag so a later click on a disabled join button shows its
        // explanation again.
        _isJoiningLobby = false;
    }
}
