/*
 * Runs the in-race menu: it toggles the popup menu, opens other screens through ScreenManager and
 * handles leaving the race. In event races (RoomManager.mode 2 or 3), a click off the UI shows the
 * end button for five seconds; this is suppressed while the button is already showing or after the
 * quit popup has opened. EndGame chooses how to leave from the user type and room mode: it either
 * disconnects and returns to HomeScene, or, in mode 4, shows the result screen instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using jp.co.galvivio.Application.RoomManagement;
using Mapbox.VectorTile.ExtensionMethods;
using UniRx.Async;

public class Menu : MonoBehaviour
{
    [SerializeField] private GameObject menu;
    [SerializeField] private GameObject BtnEnd;
    [SerializeField] private GameObject BtnQuit;
    [SerializeField] private GameObject popupEnd;
    [SerializeField] private GameObject popupQuit;
    [SerializeField] private GameObject missionBadge;
    bool isEventRace = false;
    bool isShowEnd = false;
    /// <summary>
    /// Set when the quit popup opens and never cleared in this class, so tap-to-show-end stays off
    /// from then on.
    /// </summary>
    bool isShowQuit = false;

    // Use this for initialization
    void Start()
    {

    }

    private void OnEnable()
    {
        isEventRace = RoomManager.mode == 2 || RoomManager.mode == 3;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isEventRace)
        {
            return;
        }

        if (isShowEnd)
        {
            return;
        }

        if (isShowQuit)
        {
            return;
        }

        // Clicks over UI elements are ignored, so pressing menu buttons does not also reveal the
        // end button.
        if (Input.GetMouseButtonDown(0) && !isMouseOverUI())
        {
            StartCoroutine(ShowEndGame());
            // The flag blocks further clicks until the coroutine clears it five seconds later.
            isShowEnd = true;
        }
    }

    IEnumerator ShowEndGame()
    {
        BtnEnd.SetActive(true);
        yield return new WaitForSeconds(5f);
        BtnEnd.SetActive(false);
        isShowEnd = false;
    }

    /// <summary>
    /// Only event races hide the first child of this object.
    /// </summary>
    public void HideMenuBtn()
    {
        if (isEventRace)
        {
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    private bool isMouseOverUI()
    {
        return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// Open popup menu
    /// </summary>
    public void OpenMenu()
    {
        menu.SetActive(!menu.activeSelf);
    }

    public void OpenCheckDataScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenCheckDataScreen(true);
    }

    public void OpenPlayerDetailScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenPlayerDetailScreen(true);
    }

    public void OpenProfileScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenProfileScreen(true);
    }

    public void OpenFriendScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenFriendScreen(true);
    }

    public void OpenSearchPlayerScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenSearchPlayerScreen(true);
    }

    public void OpenSettingDeviceScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenConnectDevicePopup(true);
    }

    public void OpenOptionScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenOptionScreen(true);
    }
    
    public void OpenMailScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenMailboxScreen(true);
    }
    
    public void OpenMissionScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenMissionScreen(true);
    }
    
    public void OpenChangePasswordScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenChangePasswordScreen(true);
    }
    
    public void OpenGarageScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenGarageScreen(true);
    }

    /// <summary>
    /// Exit game and return  map
    /// </summary>
    public void EndGame()
    {
        // Type 0 (set by joinRoom) leaves immediately in mode 1 and through ShowQuickLeave in
        // every other mode, then stops the bike device. Any other type leaves immediately without
        // stopping the device.
        if (RuntimeData.user.type == 0)
        {
            if (RoomManager.mode == 2 || RoomManager.mode == 3 || RoomManager.mode == 6)
            {
                ShowQuickLeave();
            }
            else if(RoomManager.mode == 1)
            {
                InstanceLeave();
            }
            else
            {
                ShowQuickLeave();
            }

            BLEManager.Instance.StopInBikeDoor();
        }
        else
        {
            InstanceLeave();
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }
    
    private void ShowQuickLeave()
    {
        SoundManager.Instance.StopBicycleRunMusic();
        // Every mode except 4 disconnects and returns to HomeScene. Mode 4 stays in the scene and
        // shows the results.
        if (RoomManager.mode != 4)
        {
            RoomManager.Disconnect();
            PlayerManager.Instance.ClearData();
            SceneManager.LoadScene("HomeScene");
        }
        else
        {
            RoomManager.Disconnect();
            // Passing true includes inactive objects, so a disabled ResultScreen is still found;
            // ShowResult starts before the object is activated.
            var resultScreen = FindObjectOfType<ResultScreen>(true);
            resultScreen.ShowResult().Forget();
            resultScreen.gameObject.SetActive(true);
        }
    }

    private void InstanceLeave()
    {
        SoundManager.Instance.StopBicycleRunMusic();
        RoomManager.Disconnect();
        PlayerManager.Instance.ClearData();
        SceneManager.LoadScene("HomeScene");
    }

    public void showConfirmEnd()
    {
        popupEnd.SetActive(true);
    }

    public void showConfirmQuit()
    {
        popupQuit.SetActive(true);
        // This stops Update from reacting to clicks while and after the quit popup is shown.
        isShowQuit = true;
    }
}
