/*
 * Drives a two-page panel for creating or editing a share ride: a course-select page and a
 * settings page, switched by GotoFirstPage together with the navigation buttons. ShowPanelCreateSR
 * or ShowPanelEditSR must be called to open it. Each rebinds the single create button to
 * CreateNewSRCourse or EditSRCourse and records the mode in isCreateSR, which the cancel button
 * reads later. Both submit paths validate the settings page, send a request through
 * Networking.Api, show a result popup and then call HidePanelCreateSR. That call closes the panel,
 * clears the fields, returns to the select page and reloads the ride list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx.Async;
using System;

public class CreateShareRideController : MonoBehaviour
{
    [SerializeField] private GameObject mainPanel;
    [SerializeField] private SRCourseSelectController _srCourseSelectController;
    [SerializeField] private SRCourseSettingController _srCourseSettingController;
    [SerializeField] private Button btnSelectedCourse;
    [SerializeField] private Button btnBack;
    [SerializeField] private Button btnCancelCreate;
    [SerializeField] private Button btnCreateCourse;
    [SerializeField] private MapFreeRideScreen listSRController;
    /// <summary>
    /// True after ShowPanelCreateSR and false after ShowPanelEditSR; the cancel confirmation reads
    /// it to decide whether the focused ride is deleted on the server before the panel closes.
    /// </summary>
    private bool isCreateSR;
    void Start()
    {
        // Leaving the select page opens the settings page and presets its date to today.
        btnSelectedCourse.onClick.AddListener(delegate
        {
            GotoFirstPage(false);
            _srCourseSettingController.SetTodayDate();
        });
        btnCancelCreate.onClick.AddListener(delegate
        {
            // Passed as the yes/no popup's callback. In edit mode the current ride is deleted, and
            // the panel closes only once the delete has been awaited. In create mode nothing has
            // been sent yet, so the panel just closes.
            void CallBackConfirmPopUp()
            {
                if(!isCreateSR)
                {
                    // The panel closes and the list reloads only after the delete finishes.
                    DeleteThenHide().Forget();
                    return;
                }

                HidePanelCreateSR();
            }

            async UniTaskVoid DeleteThenHide()
            {
                await DeleteSR();
                HidePanelCreateSR();
            }

            UIPopupManager.CreatePopupByName<UIPopupYesNo>($"PopupYesNo", "このシェアライドを削除します。よろしいでしょうか？", CallBackConfirmPopUp).SetTitle("");
        });
        btnBack.onClick.AddListener(HidePanelCreateSR);
        _srCourseSettingController.OnClickReSelectCourse += delegate
        {
            GotoFirstPage(true);
        };
    }

    /// <summary>
    /// True shows the course-select page and false the settings page; the navigation buttons follow
    /// the same flag.
    /// </summary>
    private void GotoFirstPage(bool isFirst)
    {
        _srCourseSelectController.gameObject.SetActive(isFirst);
        _srCourseSettingController.gameObject.SetActive(!isFirst);
        SetUpNaviButtons(isFirst);
    }

    /// <summary>
    /// Checks run in order and stop at the first failure with its own popup, so no request is sent
    /// with invalid input. The ride id comes from RuntimeData.currentFocusShareRide, so that ride
    /// must be set before editing.
    /// </summary>
    private async UniTask EditSRCourse()
    {
        if(!_srCourseSettingController.FieldCheck())
        {
            UIPopupManager.CreatePopup<UIPopupBase>($"<color=red>{StringManager.MISSING_VALUE}</color>").SetTitle("");
            return;
        }
        if(!_srCourseSettingController.MinMaxCheck())
        {
            UIPopupManager.CreatePopup<UIPopupBase>($"参加人数は7から20まで設定してください。").SetTitle("");
            return;
        }
        if(!_srCourseSettingController.StartTimeCheck())
        {
            UIPopupManager.CreatePopup<UIPopupBase>($"レースの開始日は作成日から最大 30 日です。").SetTitle("");
            return;
        }

        PutUpdateShareRideRequest.PutObject putObject = new PutUpdateShareRideRequest.PutObject();
        putObject.Title = _srCourseSettingController.GetTitle();
        putObject.Description = _srCourseSettingController.GetDescription();
        putObject.StartAt = _srCourseSettingController.GetStartDate();
        putObject.MaxPlayer = _srCourseSettingController.GetMaxParticipant();
        putObject.MinPlayer = _srCourseSettingController.GetMinParticipant();
        putObject.IsActiveVoiceChat = _srCourseSettingController.GetVoiceChatStt();
        putObject.ThumbnailUrl = _srCourseSettingController.GetThumbnail();
        
        // The panel closes and its fields are cleared after the request, so the list reloads
        // with the updated ride.

        if (await Networking.Api.ShareRide.UpdateShareRide(putObject, RuntimeData.currentFocusShareRide.id))
        {
            HidePanelCreateSR();
            UIPopupManager.CreatePopup<UIPopupBase>($"シェアライドを編集に成功しました。").SetTitle("");
        }
        else
        {
            HidePanelCreateSR();
            UIPopupManager.CreatePopup<UIPopupBase>($"シェアライドを編集に失敗しました。").SetTitle("");
        }
    }

    /// <summary>
    /// Validates like EditSRCourse, then posts the new ride with the course picked on the select
    /// page.
    /// </summary>
    private async UniTask CreateNewSRCourse()
    {
        if(!_srCourseSettingController.FieldCheck())
        {
            UIPopupManager.CreatePopup<UIPopupBase>($"<color=red>{StringManager.MISSING_VALUE}</color>").SetTitle("");
            return;
        }
        if(!_srCourseSettingController.MinMaxCheck())
        {
            UIPopupManager.CreatePopup<UIPopupBase>($"参加人数は2から20まで設定してください。").SetTitle("");
            return;
        }
        if(!_srCourseSettingController.StartTimeCheck())
        {
            UIPopupManager.CreatePopup<UIPopupBase>($"レースの開始日は作成日から最大 30 日です。").SetTitle("");
            return;
        }

        PostCreateShareRideRequest.PostObject postObject = new PostCreateShareRideRequest.PostObject();
        postObject.Title = _srCourseSettingController.GetTitle();
        postObject.Description = _srCourseSettingController.GetDescription();
        postObject.StartAt = _srCourseSettingController.GetStartDate();
        postObject.MaxPlayer = _srCourseSettingController.GetMaxParticipant();
        postObject.MinPlayer = _srCourseSettingController.GetMinParticipant();
        postObject.IsActiveVoiceChat = _srCourseSettingController.GetVoiceChatStt();
        postObject.ThumbnailURL = _srCourseSettingController.GetThumbnail();
        postObject.CourseId = _srCourseSelectController.GetCourseId();
        // Points is sent as a one-element array holding 0.
        postObject.Points = new int[1];

        var (isSuccess, ShareRideId) =
            await Networking.Api.ShareRide.CreateShareRide(postObject);

        if (isSuccess)
        {
            // After a successful create, the user info is fetched again and the list controller is
            // refreshed before the voice chat room is registered.
            var temp = await Networking.Api.User.GetUserInfo();
            listSRController.UpdateUI();
            // The room is keyed by the new ride's id and takes the max participant count as its
            // visitor number. A failure here is only logged, and the success popup is still shown.
            var (vcSuccess, vcErrorMessage) =
                await Networking.Api.VoiceChat.RegisterVoiceChatRoom(
                    new PostCreateVoiceChatRoomRequest.PostObject()
                    {
                        Id = ShareRideId,
                        Type = "voice",
                        VisitorNumber = _srCourseSettingController.GetMaxParticipant()
                    });

            if (!vcSuccess)
            {
                Debug.LogError($"Create voicechat room fail: {vcErrorMessage}");
            }

            UIPopupManager.CreatePopup<UIPopupBase>($"シェアライドを作成に成功しました。").SetTitle("");
            HidePanelCreateSR();
        }
        else
        {
            UIPopupManager.CreatePopup<UIPopupBase>($"シェアライドを作成に失敗しました。").SetTitle("");
            HidePanelCreateSR();
        }
    }

    /// <summary>
    /// Opens straight on the settings page with the back-to-select button hidden, because an
    /// existing ride's course is loaded from current data. OnEditComplete runs right after
    /// EditSRCourse starts, not after its request returns.
    /// </summary>
    public void ShowPanelEditSR(System.Action OnEditComplete = null)
    {
        isCreateSR = false;

        _srCourseSelectController.ShowCreateInfo();
        _srCourseSelectController.SetCurrentCourseData();
        GotoFirstPage(false);
        _srCourseSettingController.HideBackToSelectBtn();
        
        // Clearing listeners first keeps a single handler on the shared button when the panel is
        // reopened or switched between create and edit.
        btnCreateCourse.onClick.RemoveAllListeners();
        btnCreateCourse.onClick.AddListener(delegate
        {
            EditSRCourse().Forget();
            OnEditComplete?.Invoke();
        });
        btnCreateCourse.GetComponentInChildren<Text>(true).text = "シェアライド編集";
        mainPanel.SetActive(true);
        _srCourseSettingController.SetupDataSR();
    }

    public void ShowPanelCreateSR()
    {
        // Does not call GotoFirstPage, so the panel shows whichever page was last left, which
        // HidePanelCreateSR resets to course selection.
        isCreateSR = true;
        _srCourseSelectController.HideCreateInfo();
        _srCourseSelectController.InitCoursesInfo();
        _srCourseSettingController.ShowBackToSelectBtn();
        
        btnCreateCourse.onClick.RemoveAllListeners();
        btnCreateCourse.onClick.AddListener(delegate
        {
            CreateNewSRCourse().Forget();
        });
        btnCreateCourse.GetComponentInChildren<Text>(true).text = "シェアライド作成";
        mainPanel.SetActive(true);
    }

    /// <summary>
    /// Resets the controller to rest: panel hidden, fields empty, select page shown and ride list
    /// reloaded.
    /// </summary>
    private void HidePanelCreateSR()
    {
        mainPanel.SetActive(false);
        _srCourseSettingController.CleanField();
        GotoFirstPage(true);
        listSRController.ListSRInit();
    }

    private async UniTask DeleteSR()
    {
        await Networking.Api.ShareRide.DeleteShareRide(RuntimeData.currentFocusShareRide.id);
    }

    private void OnDisable()
    {
        HidePanelCreateSR();
        _srCourseSettingController.OnClickReSelectCourse -= delegate
        {
            GotoFirstPage(true);
        };
    }

    /// <summary>
    /// On the select page only the course-select button shows; on the settings page the cancel and
    /// create buttons show instead.
    /// </summary>
    public void SetUpNaviButtons(bool isFirstPanel)
    {
        btnSelectedCourse.gameObject.SetActive(isFirstPanel);
        btnCancelCreate.gameObject.SetActive(!isFirstPanel);
        btnCreateCourse.gameObject.SetActive(!isFirstPanel);
    }
}
