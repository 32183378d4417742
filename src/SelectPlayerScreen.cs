/*
 * Shows one character model at a time with a row of logo buttons, one per character, and sends the
 * chosen character on to the game. The index starts from the value saved under "SELECTED_AVATAR"
 * and moves with the logo buttons or the arrow keys. ShowPlayerByIndex then swaps the model and
 * the highlighted logo. The Next button is enabled once BLEManager reports a connected device.
 * Next or Demo saves the index, sends READY to the room and loads the Game scene.
 */
using System.Collections.Generic;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SelectPlayerScreen : MonoBehaviour
{
    [SerializeField] private Button btnNextScreen;
    [SerializeField] private Button btnBackScreen;
    [SerializeField] private Button btnOpenConnectDeviceScreen;
    [SerializeField] private Transform gridView;
    [SerializeField] private GameObject logoItem;
    [SerializeField] private RuntimeAnimatorController animator;
    /// <summary>
    /// The selected character, kept between 0 and playerNumber - 1 by OnBackPlayer and
    /// OnNextPlayer; with four characters that is 0 to 3.
    /// </summary>
    private int playerIndex;
    private int playerNumber;
    private GameObject currentPlayer;

    private LogoItem selectedLogo;
    private List<LogoItem> logoItems;

    private bool isReady;

    void Start()
    {
        btnNextScreen.onClick.AddListener(OnClickNext);
        btnBackScreen.onClick.AddListener(OnClickBack);
        btnOpenConnectDeviceScreen.onClick.AddListener(OpenConnectDeviceScreen);
        
        // Subscribed here and removed in OnDestroy, so the handler does not outlive this screen.
        BLEManager.Instance.OnGetConnectionStatus += OnGetConnectionStatus;
        // Starts enabled only if a device is already connected; OnGetConnectionStatus can enable
        // it later.
        btnNextScreen.interactable = BLEManager.Instance.connectedDevices.Count > 0;
        
        playerNumber = AssetModels.Instance.TotalCharacter;

        // The logos must exist before ShowPlayerByIndex runs, because it reads logoItems[index].
        ShowListLogos();

        playerIndex = PlayerPrefs.GetInt("SELECTED_AVATAR", 0);
        ShowPlayerByIndex(playerIndex);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            OnBackPlayer();
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            OnNextPlayer();
        }
    }

    private void OnEnable()
    {
        SoundManager.Instance.PlayBackgroundMusic(SoundManager.BackgroundMusic.SelectCharacter);
    }

    private void ShowListLogos()
    {
        logoItems = new List<LogoItem>();
        for (int i = 0; i < playerNumber; i++)
        {
            GameObject logoObject = Instantiate(logoItem, gridView);
            LogoItem logo = logoObject.GetComponent<LogoItem>();
            logo.SetData(i);
            // logo is a fresh local on each pass, so each listener reads its own button's index;
            // tapping the already selected logo does nothing.
            logo.btnClick.onClick.AddListener(() =>
            {
                if (playerIndex == logo.index)
                {
                    return;
                }
                playerIndex = logo.index;
                ShowPlayerByIndex(playerIndex);
            });
            logoItems.Add(logo);
        }
    }
    
    private void ShowPlayerByIndex(int index)
    {
        // The old model is destroyed before the zero-character check, so with no characters
        // nothing is left on screen.
        if (currentPlayer != null)
        {
            Destroy(currentPlayer);
        }

        if (playerNumber == 0)
        {
            return;
        }
        
        GameObject player =Instantiate(AssetModels.Instance.GetCharacterAvatarAsset(index).PrefabsModel, transform);
        player.transform.localScale = Vector3.one * 100;
        player.transform.localPosition = new Vector3(80,-75,-650);
        player.transform.eulerAngles = new Vector3(0, 270, 0);
        // The shared animator controller replaces the one the prefab came with.
        player.GetComponentInChildren<Animator>().runtimeAnimatorController = animator;
        currentPlayer = player;
        
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }
        selectedLogo = logoItems[index];
        selectedLogo.Select();
    }

    public void OnBackPlayer()
    {
        if (playerIndex == 0)
        {
            return;
        }

        playerIndex--;
        ShowPlayerByIndex(playerIndex);
    }

    public void OnNextPlayer()
    {
        if (playerIndex == (playerNumber - 1))
        {
            return;
        }
        
        playerIndex++;
        ShowPlayerByIndex(playerIndex);
    }

    private void OnClickBack()
    {
    }
    
    private void OnClickNext()
    {
        BLEManager.Instance.IsDemo = false;
        PlayerManager.Instance.IndexAvatarLocal = playerIndex;
        
        PlayerPrefs.SetInt("SELECTED_AVATAR", playerIndex);
        PlayerPrefs.Save();
        
        // The READY message carries true here; OnClickDemo sends it with no value and leaves the
        // button interactable.
        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString(), true);
        isReady = true;
        btnNextScreen.GetComponentInChildren<Text>().text = "Waiting...";
        btnNextScreen.interactable = false;
        
        SceneManager.LoadScene("Game");
    }

    private void OpenConnectDeviceScreen()
    {
        ScreenManager.Instance.OpenConnectDeviceScreen(true);
    }
    
    public void OnClickDemo()
    {
        BLEManager.Instance.IsDemo = true;
        
        PlayerManager.Instance.IndexAvatarLocal = playerIndex;
        
        PlayerPrefs.SetInt("SELECTED_AVATAR", playerIndex);
        PlayerPrefs.Save();

        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString());
        isReady = true;
        btnNextScreen.GetComponentInChildren<Text>().text = "Waiting...";
        SceneManager.LoadScene("Game");
    }

    private void OnGetConnectionStatus(string deviceName, int status)
    {
        // Only a status of 2 enables Next; no status disables it again.
        if (status == 2)
        {
            btnNextScreen.interactable = true;
        }
    }

    private void OnDestroy() {
        // BLEManager may already be gone during teardown, so the Unity object check guards the
        // unsubscribe.
        if(BLEManager.Instance)
            BLEManager.Instance.OnGetConnectionStatus -= OnGetConnectionStatus;
    }
}
