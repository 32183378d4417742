/*
 * Drives a bottom navigation bar whose buttons switch which screen is shown. Each click sets every
 * bar item to the unselected color, marks its own item selected, and starts a FadeController
 * transition from the screen in activeScreen to the target. It then stores the target in
 * activeScreen, so the next transition starts from it. Non-home screens fade in the Blur overlay,
 * while the home button fades out both the current screen and Blur. A delayed coroutine then
 * toggles the player render and three images, reading isGarage only after the delay, so isGarage
 * must be set before that coroutine is started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BottomHomeManager : MonoBehaviour
{
    /// <summary>
    /// Looked up once in Start; the five non-home buttons get listeners only when it is found.
    /// </summary>
    private ScreenManager _screenManager;

    [SerializeField] private RectTransform bottom;
    
    [SerializeField] private Button btnHome;
    [SerializeField] private HomeButtomItem itemHome;

    [SerializeField] private Button btnPlayer;
    [SerializeField] private HomeButtomItem itemPlayer;

    [SerializeField] private Button btnMission;
    [SerializeField] private HomeButtomItem itemMission;

    [SerializeField] private Button btnDeviceSetting;
    [SerializeField] private HomeButtomItem itemDeviceSetting;

    [SerializeField] private Button btnStore;
    [SerializeField] private HomeButtomItem itemStore;
    [SerializeField] private Button btnGarage;
    [SerializeField] private HomeButtomItem itemGarage;
    [SerializeField] private GameObject main;
    [SerializeField] private GameObject Blur;
    [SerializeField] private GameObject activeScreen;
    [SerializeField] private GameObject playerRender;
    [SerializeField] private GameObject image1;
    [SerializeField] private GameObject image2;
    [SerializeField] private GameObject image3;
    [SerializeField] private Color notChoose;
    [SerializeField] private Color choose;
    [SerializeField] private RectTransform[] listImages;

    /// <summary>
    /// Public flag; a garage click that finds it true moves every entry in listImages up by 50
    /// units and clears it, so the shift happens once each time the flag is set.
    /// </summary>
    public bool isChange = false;

    private void Start()
    {
        bottom.anchorMin = new Vector2(-0.02f,0); 
        _screenManager = FindObjectOfType<ScreenManager>();
        //init button
        if (_screenManager)
        {
            // Listeners read the item fields at click time, so the GetComponent assignment that
            // follows each listener is in place before the first click.
            btnPlayer.onClick.AddListener(() =>
            {
                HideAllBottom();
                itemPlayer.SetColor(choose);
                StartCoroutine(FadeController.Instance.ScreenTransit(activeScreen,
                    _screenManager.playerDetailScreen,
                    true));
                // Only the player button also calls a ScreenManager open method, after the
                // transition has started.
                _screenManager.OpenPlayerDetailScreen(true);
                activeScreen = _screenManager.playerDetailScreen;
                isGarage = false;
                ShowHidePlayerImage(true);
            });
            itemPlayer = btnPlayer.GetComponent<HomeButtomItem>();

            btnMission.onClick.AddListener(() =>
            {
                HideAllBottom();
                itemMission.SetColor(choose);
                StartCoroutine(FadeController.Instance.ScreenTransit(activeScreen,
                    _screenManager.missionScreen, true));
                activeScreen = _screenManager.missionScreen;
                isGarage = false;
                ShowHidePlayerImage(true);
            });
            itemMission = btnMission.GetComponent<HomeButtomItem>();
            btnDeviceSetting.onClick.AddListener(() =>
            {
                HideAllBottom();
                itemDeviceSetting.SetColor(choose);
                StartCoroutine(FadeController.Instance.ScreenTransit(activeScreen,
                    _screenManager.connectDevicePopup, true));
                activeScreen = _screenManager.connectDevicePopup;
                isGarage = false;
                ShowHidePlayerImage(true);
            });
            itemDeviceSetting = btnDeviceSetting.GetComponent<HomeButtomItem>();
            btnStore.onClick.AddListener(() =>
            {
                HideAllBottom();
                itemStore.SetColor(choose);
                StartCoroutine(FadeController.Instance.ScreenTransit(activeScreen,
                    _screenManager.storeScreen, true));
                activeScreen = _screenManager.storeScreen;
                isGarage = false;
                ShowHidePlayerImage(true);
            });
            itemStore = btnStore.GetComponent<HomeButtomItem>();
            btnGarage.onClick.AddListener(() =>
            {
                HideAllBottom();
                itemGarage.SetColor(choose);
                StartCoroutine(FadeController.Instance.ScreenTransit(activeScreen,
                    _screenManager.garageScreen, true));
                activeScreen = _screenManager.garageScreen;
                // Garage is the only screen that turns isGarage on, which makes the delayed
                // coroutine show image1 to image3.
                isGarage = true;
                ShowHidePlayerImage(true);

                if (isChange == true)
                {
                    isChange = false;
                    foreach (RectTransform listImage in listImages)
                    {
                        listImage.anchoredPosition += new Vector2(0, 50);
                    }
                }
            });
            itemGarage = btnGarage.GetComponent<HomeButtomItem>();
        }

        btnHome.onClick.AddListener(() =>
        {
            // Clicking home while main is already shown does nothing, so the transition is not
            // replayed.
            if(main.activeSelf)
                return;
            isGarage = false;
            ShowHidePlayerImage(false);
            HideAllBottom();
            itemHome.SetColor(choose);
            // Fades out both the current screen and Blur and fades in main, undoing the Blur
            // fade-in that HideAllBottom starts for other screens.
            StartCoroutine(FadeController.Instance.ScreenTransit(new[] {activeScreen, Blur}, new[] {main}, true));
            activeScreen = main;
        });
        itemHome = btnHome.GetComponent<HomeButtomItem>();
    }

    private bool isGarage = false;

    private void ShowHidePlayerImage(bool isShow)
    {
        StartCoroutine(ShowPlayerRender(isShow));
    }

    IEnumerator ShowPlayerRender(bool isShow)
    {
        // Reads isGarage only after the 0.05 second wait, so the value set by the latest click is
        // the one used.
        yield return new WaitForSeconds(0.05f);
        playerRender.SetActive(isShow);
        image1.SetActive(isGarage);
        image2.SetActive(isGarage);
        image3.SetActive(isGarage);
    }

    /// <summary>
    /// Simulates a mission button click, then asks the mission screen to go to the given mission;
    /// relies on ScreenManager having been found in Start.
    /// </summary>
    public void OpenMission(int missionId)
    {
        btnMission.onClick?.Invoke();
        _screenManager.missionScreen.GetComponent<MissionScreen>().TransitToMission(missionId);
    }

    private void OnEnable()
    {
        // Each enable treats main as the shown screen, so the next transition fades out main.
        activeScreen = main;
    }

    private void HideAllBottom()
    {
        // Starts the Blur fade-in only when Blur is inactive, so moving between screens does not
        // restart it.
        if (!Blur.activeSelf)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(Blur));
        }
        
        itemHome.SetColor(notChoose);
        itemPlayer.SetColor(notChoose);
        itemMission.SetColor(notChoose);
        itemDeviceSetting.SetColor(notChoose);
        itemStore.SetColor(notChoose);
        itemGarage.SetColor(notChoose);
    }
}
