/*
 * Settings screen for music and sound volume, resolution and fullscreen, loaded from PlayerPrefs
 * and saved back on each change. OK reapplies every setting, and the defaults button resets the
 * controls, whose change listeners then apply and store the values. It also hosts account actions:
 * deletion after a confirmation popup, gift-code redemption through IAPManager, subscription
 * cancelling on desktop, and the policy and terms pages. It also opens the license, password and
 * quit flows. When a LivestreamController exists, its web view is hidden while this canvas is open
 * and shown again once this canvas and the license and password screens are all closed.
 */
using System;
using UniRx.Async;
using UniRx.Async.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class OptionCanvas : MonoBehaviour
{
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider soundSlider;

    [SerializeField] private Dropdown resolutionDropDown;
    [SerializeField] private Toggle windowToggle, fullScreenToggle;
    [SerializeField] private Button btnSetDefault, btnOK;

    [SerializeField] private GameObject ScreenMode;

    [SerializeField] private Button btnDelete;
    [SerializeField] private Button btnPolicy;
    [SerializeField] private Button btnService;
    [SerializeField] private Button btnCancelSubsciption;

    [SerializeField] private GameObject giftcodePanel;
    [SerializeField] private Button btnGiftCode;
    [SerializeField] private Button btnConfirmGiftCode;
    [SerializeField] private InputField giftCodeInputField;

    [SerializeField] private GameObject screenLicense;

    [SerializeField] private GameObject screenChangePW;

    /// <summary>
    /// Values match the dropdown option indices and are stored in PlayerPrefs as ints.
    /// </summary>
    private enum VideoResolution
    {
        VIDEO_1080 = 0,
        VIDEO_720 = 1,
        VIDEO_576 = 2
    }

    private void Awake()
    {
        // Set in Awake, before Start adds the listeners, so loading saved values does not trigger
        // the save handlers; the defaults 0.1 and 0.2 match SetDefaultValue.
        musicSlider.value = PlayerPrefs.GetFloat("MUSIC_VOLUME", 0.1f);
        soundSlider.value = PlayerPrefs.GetFloat("SOUND_VOLUME", 0.2f);
        resolutionDropDown.value = PlayerPrefs.GetInt("VIDEO_RESOLUTION", (int)VideoResolution.VIDEO_1080);

        ScreenMode.SetActive(true);
    }

    private void Start()
    {
        // Only windowToggle is set from the saved flag; the default of 1 means fullscreen, so the
        // toggle is on only when 0 was saved.
        windowToggle.isOn = PlayerPrefs.GetInt("FULLSCREEN", 1) == 0;

        btnOK.onClick.AddListener(SaveSetting);
        btnSetDefault.onClick.AddListener(SetDefaultValue);
        musicSlider.onValueChanged.AddListener(SaveMusic);
        soundSlider.onValueChanged.AddListener(SaveSound);
        resolutionDropDown.onValueChanged.AddListener(SaveResolution);
        fullScreenToggle.onValueChanged.AddListener(SaveFullScreen);



        btnPolicy.onClick.AddListener(()=> Application.OpenURL("http://cycle-app.example/privacypolicy/"));
        btnService.onClick.AddListener(()=> Application.OpenURL("https://cycle-app.example/terms/"));
        btnDelete.onClick.AddListener(() =>
        {
            // Deletion runs only after the user confirms in the yes/no popup; Forget starts it
            // without awaiting.
            UIPopupYesNo.Open("退会するとアカウントが削除され、これまで獲得したポイントやアイテムが消滅します。\r\n本当に退会しますか？", () =>
            {
                DeleteAccount().Forget();
            })
            .SetTitle("退会確認");
        });


        btnConfirmGiftCode.onClick.AddListener(async () =>
        {
            // Empty input does nothing. On success the panel closes and the gift button is
            // re-evaluated from RuntimeData.isPremium; otherwise a popup reports that the code is
            // not valid.
            if (!string.IsNullOrEmpty(giftCodeInputField.text))
            {
                var postObject = new PostSubscriptionGiftCode.PostObject()
                {
                    Code = giftCodeInputField.text
                };

                if (await IAPManager.Instance.SubscriptionByGiftCode(postObject))
                {
                    giftcodePanel.SetActive(false);
                    SetActiveGiftCode(!RuntimeData.isPremium);
                    UIPopupManager.CreatePopup<UIPopupBase>("招待コード入力に成功しました。", null).SetTitle("招待コード入力");
                }
                else
                {
                    UIPopupManager.CreatePopup<UIPopupBase>("入力されたコードが正しくありません。", null).SetTitle("招待コード入力");
                }
            }
        });

        // The cancel button is shown only on Windows and Mac; on Android and iOS the gift-code
        // button moves into its position.
        btnCancelSubsciption.gameObject.SetActive(RuntimeData.RuntimePlatform == Platforms.Win || RuntimeData.RuntimePlatform == Platforms.Mac);
        btnCancelSubsciption.onClick.AddListener(IAPManager.Instance.CancelSubscription);

        if (RuntimeData.RuntimePlatform == Platforms.Android || RuntimeData.RuntimePlatform == Platforms.iOS)
        {
            btnGiftCode.transform.localPosition = btnCancelSubsciption.transform.localPosition;
        }
    }

    private void SetActiveGiftCode(bool isActive)
    {
        btnGiftCode.interactable = isActive;
        // The button label turns grey while it is disabled.
        btnGiftCode.GetComponentInChildren<Text>().color = isActive ? Color.white : Color.gray;
    }

    private void OnEnable()
    {
        // The code field is cleared each time the canvas opens.
        giftCodeInputField.text = string.Empty;
        SetActiveGiftCode(!RuntimeData.isPremium);

        var livestreamController = FindObjectOfType<LivestreamController>();

        if (livestreamController)
        {
            // Hides the livestream web view, then polls every Update until this canvas and both
            // sub-screens are inactive before showing it again.
            UniTask.Void(async () =>
            {
                // Passing true also finds inactive objects, so both screens are found while
                // closed.
                var licenseUI = FindObjectOfType<LicenseControl>(true);
                var changePwUI = FindObjectOfType<ChangePasswordScreen>(true);
                livestreamController.SetCanvasWebViewVisible(false);

                await UniTask.WaitUntil(() => !isActiveAndEnabled && !licenseUI.isActiveAndEnabled && !changePwUI.isActiveAndEnabled, PlayerLoopTiming.Update);
                livestreamController.SetCanvasWebViewVisible(true);
            });
        }
    }

    private void Update()
    {
    }

    private async UniTask DeleteAccount()
    {
        // Logs out only when the deletion call reports success.
        if (await Networking.Api.Auth.DeleteAccount())
        {
            FindObjectOfType<WELVOVEX_quit>().Logout();
        }
    }

    /// <summary>
    /// music slider on change value
    /// </summary>
    /// <param name="value"></param>
    public void SaveMusic(float value)
    {
        SoundManager.Instance.SetMusicVolume(value);
        PlayerPrefs.SetFloat("MUSIC_VOLUME", value);
    }

    /// <summary>
    /// sound slider on change value
    /// </summary>
    /// <param name="value"></param>
    public void SaveSound(float value)
    {
        SoundManager.Instance.SetSoundVolume(value);
        PlayerPrefs.SetFloat("SOUND_VOLUME", value);
    }

    /// <summary>
    /// resolution dropdown on change value
    /// </summary>
    /// <param name="value"></param>
    public void SaveResolution(int value)
    {
        // Keeps the current aspect ratio: at a current 1920x1080, a height of 720 gives 720 * 1920
        // / 1080 = 1280, with integer division truncating.
        int CalculateWidth(int height)
        {
            return height * Screen.width / Screen.height;
        }

        switch (value)
        {
            case (int)VideoResolution.VIDEO_1080:
                Screen.SetResolution(CalculateWidth(1080), 1080, fullScreenToggle.isOn);
                break;

            case (int)VideoResolution.VIDEO_720:
                Screen.SetResolution(CalculateWidth(720), 720, fullScreenToggle.isOn);
                break;

            case (int)VideoResolution.VIDEO_576:
                Screen.SetResolution(CalculateWidth(576), 576, fullScreenToggle.isOn);
                break;
        }

        // Stores both values and writes PlayerPrefs to disk immediately, while SaveMusic and
        // SaveSound do not call Save.
        PlayerPrefs.SetInt("FULLSCREEN", fullScreenToggle.isOn ? 1 : 0);
        PlayerPrefs.SetInt("VIDEO_RESOLUTION", value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// full screenmode on change value
    /// </summary>
    public void SaveFullScreen(bool value)
    {
        // mobile porting 対応　フルスクリーン状態を1つの値として持ち越したくないので、承認したうえで
        if (RuntimeData.RuntimePlatform != Platforms.Android && RuntimeData.RuntimePlatform != Platforms.iOS)
        {
            // Unlike SaveResolution, this uses fixed 16:9 widths instead of the current aspect
            // ratio.
            switch (resolutionDropDown.value)
            {
                case (int)VideoResolution.VIDEO_1080:
                    Screen.SetResolution(1920, 1080, value);
                    break;

                case (int)VideoResolution.VIDEO_720:
                    Screen.SetResolution(1280, 720, value);
                    break;

                case (int)VideoResolution.VIDEO_576:
                    Screen.SetResolution(1024, 576, value);
                    break;
            }
        }

        // Stored on every platform, without calling PlayerPrefs.Save.
        PlayerPrefs.SetInt("FULLSCREEN", value ? 1 : 0);
        PlayerPrefs.SetInt("VIDEO_RESOLUTION", resolutionDropDown.value);
    }

    /// <summary>
    /// save output setting configs
    /// </summary>
    public void SaveSetting()
    {
        // SaveResolution is what writes the fullscreen flag and saves PlayerPrefs to disk.
        SaveMusic(musicSlider.value);
        SaveSound(soundSlider.value);
        SaveResolution(resolutionDropDown.value);
    }

    public void OpenChangePassword()
    {
        if (screenChangePW)
        {
            screenChangePW.SetActive(true);
        }
        else
        {
            var manager = SingletonMonoBehaviour<ScreenManager>.Instance;
            manager.OpenChangePasswordScreen(true);
        }
    }

    /// <summary>
    /// reset output setting configs
    /// </summary>
    public void SetDefaultValue()
    {
        // Assigning a value that differs from the current one fires the control's listener, so the
        // defaults are applied and stored too.
        musicSlider.value = 0.1f;
        soundSlider.value = 0.2f;

        resolutionDropDown.value = (int)VideoResolution.VIDEO_1080;
        fullScreenToggle.isOn = true;
    }

    /// <summary>
    /// active sets this canvas's visibility afterwards; ScreenManager receives !active only when no
    /// local license screen is assigned.
    /// </summary>
    public void OpenLicense(bool active)
    {
        if (screenLicense)
        {
            screenLicense.SetActive(true);
        }
        else
        {
            var sm = SingletonMonoBehaviour<ScreenManager>.Instance;
            sm.OpenLicenseScreen(!active);
        }

        gameObject.SetActive(active);
    }

    public void EndGameClick()
    {
        // Quitting happens only through the Yes callback.
        var p = UIPopupManager.CreatePopupByName<UIPopupBase>("PopupYesNo", "ゲームを終了します。よろしいですか？");
        p.OnClickYesCB = EndGame;
        p.SetTitle("ゲーム終了");
    }

    public void EndGame()
    {
        Application.Quit();
    }
}
