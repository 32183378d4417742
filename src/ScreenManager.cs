/*
 * Switches the home scene's UI panels on and off for the rest of the UI, which reaches it through
 * the singleton Instance. Full-screen pages (home, connect device and the four map pages) go
 * through currentScreen. Opening one of them hides whichever page was current, records the new
 * one, and tells templateScreen which header layout to use. Sub-screens such as mail, friends or
 * store are only toggled over the current page. The home and map pages also set RoomManager.mode,
 * so the mode in effect is that of the last such page opened. Start opens the home page in
 * HomeScene and starts the mail and friend-request fetches in the background.
 */
using jp.co.galvivio.Application.RoomManagement;
using RuntimeDataSpace;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class ScreenManager : SingletonMonoBehaviour<ScreenManager>
{
    [SerializeField] private TemplateScreen templateScreen;
    [SerializeField] private GameObject connectDeviceScreen;
    [SerializeField] internal GameObject connectDevicePopup;
    [SerializeField] private GameObject homeScreen;
    [SerializeField] private GameObject changePasswordScreen;
    [SerializeField] internal GameObject playerDetailScreen;
    [SerializeField] private GameObject profileScreen;
    [SerializeField] private GameObject mailScreen;
    [SerializeField] private GameObject friendScreen;
    [SerializeField] private GameObject requestFriendScreen;
    [SerializeField] private GameObject searchPlayerScreen;
    [SerializeField] internal GameObject missionScreen;
    
    /// <summary>
    /// Null when the field is unset; otherwise the MissionScreen component on that object.
    /// </summary>
    public MissionScreen MissionScreen => missionScreen?.GetComponent<MissionScreen>();
    
    public GameObject checkDataScreen;
    
    [SerializeField] private GameObject optionScreen;
    [SerializeField] internal GameObject garageScreen;

    [SerializeField] private GameObject freerideScreen;
    [SerializeField] private GameObject raceScreen;
    [SerializeField] private GameObject eventScreen;
    [SerializeField] private GameObject trainingScreen;
    [SerializeField] internal GameObject storeScreen;
    
    public StoreScreen StoreScreen => storeScreen != null ? storeScreen.GetComponent<StoreScreen>() : null;
    
    [SerializeField] private GameObject license;

    /// <summary>
    /// The page that the next OpenHomeScreen, OpenConnectDeviceScreen or OpenMap*Screen call hides;
    /// null until the first of those calls, so the first switch hides nothing.
    /// </summary>
    private GameObject currentScreen;

    // Start is called before the first frame update
    private void Start()
    {
        // Outside HomeScene, OpenHomeScreen would return early anyway, so there only the header
        // setup, the fetches and the temp cleanup below run.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HomeScene")
        {
            OpenHomeScreen(true);
            
            SoundManager.Instance.StopBackgroundMusic();
            SoundManager.Instance.PlayBackgroundMusic(SoundManager.BackgroundMusic.Home);
        }
        // Runs in every scene, so the header is set to HOME even where the home page is not
        // opened.
        templateScreen.SetupScreen(TemplateScreen.ScreenName.HOME);
        
        // Passing true lets FindObjectOfType find inactive objects, so the mail and friend screens
        // need not be open; Forget starts the async calls without waiting for them.
        FindObjectOfType<MailScreen>(true).GetMail().Forget();
        FindObjectOfType<FriendScreen>(true).UpdateFriendRequest().Forget();
        
        DownloadImageManager.Instance.CleanTemp();
    }

    public void OpenHomeScreen(bool active)
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "HomeScene")
        {
            return;
        }
        
        if (active)
        {
            // Zeroing alpha before hiding matters for the race and event pages, which set their
            // CanvasGroup alpha back to 1 when they are opened again.
            if (currentScreen != null && currentScreen.GetComponent<CanvasGroup>() != null)
            {
                currentScreen.GetComponent<CanvasGroup>().alpha = 0;
            }

            currentScreen?.SetActive(false);
            currentScreen = homeScreen;
            
            // Home sets NEARBY; the map pages below each set their own numeric mode.
            RoomManager.mode = Define.ROOMTYPE.NEARBY;
            templateScreen.SetupScreen(TemplateScreen.ScreenName.HOME);
            Camera.main.transform.position = new Vector3(0, 1, -10);
            Camera.main.transform.eulerAngles = Vector3.zero;    
        }
        
        // With active false, only this panel is hidden and the nickname shown; currentScreen still
        // points at the home page.
        homeScreen.SetActive(active);
        // The nickname is hidden while the home page is shown and shown when it is hidden; the map
        // pages do the reverse.
        templateScreen.ShowNickname(!active);
    }
    
    public void OpenConnectDeviceScreen(bool active)
    {
        if (active)
        {
            currentScreen?.SetActive(false);
            currentScreen = connectDeviceScreen;
            templateScreen.SetupScreen(TemplateScreen.ScreenName.CONNECT_DEVICE);
        }
        connectDeviceScreen.SetActive(active);
    }
    
    public void OpenConnectDevicePopup(bool active)
    {
        connectDevicePopup.SetActive(active);
    }

    public void OpenCheckDataScreen(bool active)
    {
        if (checkDataScreen != null)
        {
            checkDataScreen.SetActive(active);
        }
    }

    public void OpenPlayerDetailScreen(bool active)
    {
        // Data is set up with true and no other-player fields, even when closing.
        // SearchPlayerScreen.OpenPlayerDetail instead passes false plus another player's details.
        playerDetailScreen.GetComponent<PlayerInformationController>().SetupData(true);
        playerDetailScreen.SetActive(active);
    }
    
    public void OpenProfileScreen(bool active)
    {
        profileScreen.SetActive(active);
    }
    
    public void OpenMailboxScreen(bool active)
    {
        mailScreen.SetActive(active);
        // Like the home page, the mailbox hides the nickname while it is open.
        templateScreen.ShowNickname(!active);
    }
    
    public void OpenFriendScreen(bool active)
    {
        friendScreen.SetActive(active);
    }

    public void OpenSearchPlayerScreen(bool active)
    {
        searchPlayerScreen.SetActive(active);
    }

    public void OpenOptionScreen(bool active)
    {
        optionScreen.SetActive(active);
    }

    public void OpenMissionScreen(bool active)
    {
        missionScreen?.SetActive(active);
    }

    public void OpenChangePasswordScreen(bool active)
    {
        changePasswordScreen.SetActive(active);
    }

    public void OpenGarageScreen(bool active)
    {
        garageScreen.SetActive(active);
    }
    
    public void OpenStoreScreen(bool active)
    {
        storeScreen.SetActive(active);
    }

    public void OpenRequestFriendScreen(bool active, bool isRequestToOtherPlayer)
    {
        requestFriendScreen.SetActive(active);
        // Open runs after the activation, and also when active is false, with the flag passed on
        // unchanged.
        requestFriendScreen.GetComponent<RequestFriendScreen>().Open(isRequestToOtherPlayer);
    }

    public void OpenMapFreeRideScreen(bool active)
    {
        // In every map page the nickname follows active; with false nothing else happens, and the
        // page stays current without being hidden here.
        templateScreen.ShowNickname(active);
        if (active)
        {
            // Only the previous page is hidden and the map page itself is not activated here, but
            // it becomes current, so the next page switch hides it.
            currentScreen?.SetActive(false);
            currentScreen = freerideScreen;
            RoomManager.mode = 1;
            templateScreen.SetupScreen(TemplateScreen.ScreenName.MAP_FREE_RIDE);
        }
    }

    public void OpenMapRaceScreen(bool active)
    {
        templateScreen.ShowNickname(active);
        if (active)
        {
            currentScreen?.SetActive(false);
            // Restores the alpha that OpenHomeScreen zeroes when leaving this page.
            raceScreen.GetComponent<CanvasGroup>().alpha = 1;
            currentScreen = raceScreen;
            RoomManager.mode = 3;
            templateScreen.SetupScreen(TemplateScreen.ScreenName.MAP_RACE);
        }
    }

    public void OpenMapEventScreen(bool active)
    {
        templateScreen.ShowNickname(active);
        if (active)
        {
            currentScreen?.SetActive(false);
            eventScreen.GetComponent<CanvasGroup>().alpha = 1;
            currentScreen = eventScreen;
            RoomManager.mode = 2;
            templateScreen.SetupScreen(TemplateScreen.ScreenName.MAP_EVENT);
        }
    }

    public void OpenMapTrainningScreen(bool active)
    {
        templateScreen.ShowNickname(active);
        if (active)
        {
            currentScreen?.SetActive(false);
            currentScreen = trainingScreen;
            RoomManager.mode = 4;
            templateScreen.SetupScreen(TemplateScreen.ScreenName.MAP_TRAINNING);
        }
    }

    public void OpenLicenseScreen(bool active)
    {
        license.SetActive(active);
    }
}
