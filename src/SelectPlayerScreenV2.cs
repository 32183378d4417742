/*
 * Runs the same character selection flow as SelectPlayerScreen, but over a fixed set of team
 * buttons from the inspector. The model and the team logo are both placed under parentModel.
 * ShowPlayerByIndex replaces the model and moves the highlight. It also fades out the previous
 * logo, destroys it after its interval and spawns the new character's logo at logoPos. The index
 * comes from "SELECTED_AVATAR" and moves with the buttons, the arrow keys or WASD, with a select
 * sound on each step. Next and Demo save the index, send READY and load GameScene, while Back
 * returns to HomeScene.
 */
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using JCL_teamSelEmb = WELVOVEX_teamSelEmb;

public class SelectPlayerScreenV2 : MonoBehaviour
{
    [SerializeField] private Button btnNextScreen;
    [SerializeField] private Button btnBackScreen;
    [SerializeField] private Button btnOpenConnectDeviceScreen;
    /// <summary>
    /// Buttons past the character count stay in the array but get no data or listener.
    /// </summary>
    [SerializeField] private LogoItemV2[] allButonTeams;
    [SerializeField] private RuntimeAnimatorController animator;
    [SerializeField] private Transform parentModel;
    [SerializeField] private SpriteRenderer logoPrefab;
    [SerializeField] private Transform logoPos;
    [SerializeField] private GameObject connectDevice;

    private int playerIndex;
    private int playerNumber;
    private GameObject currentPlayer;

    private LogoItemV2 selectedLogo;
    private JCL_teamSelEmb currentLogo;

    private bool isReady;

    void Start()
    {
        btnNextScreen.onClick.AddListener(OnClickNext);
        btnBackScreen.onClick.AddListener(OnClickBack);
        btnOpenConnectDeviceScreen.onClick.AddListener(OpenConnectDeviceScreen);

        BLEManager.Instance.OnGetConnectionStatus += OnGetConnectionStatus;
        // Next starts enabled only if a device is already connected; a status of 2 from BLEManager
        // enables it later.
        btnNextScreen.interactable = BLEManager.Instance.connectedDevices.Count > 0;

        playerNumber = AssetModels.Instance.TotalCharacter;

        ShowListLogos();

        playerIndex = PlayerPrefs.GetInt("SELECTED_AVATAR", 0);
        ShowPlayerByIndex(playerIndex);
        // Button.Select makes the stored character's button the UI selection, so keyboard focus
        // starts there.
        allButonTeams[playerIndex].btnClick.Select();
    }

    void Update()
    {
        // Left, Up, A and W step back; Right, Down, D and S step forward.
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.W))
        {
            OnBackPlayer();
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.S))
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
        for (int i = 0; i < allButonTeams.Length; i++)
        {
            // Wiring stops at playerNumber, so with six buttons and four characters only indices 0
            // to 3 respond.
            if (i >= playerNumber)
            {
                break;
            }

            LogoItemV2 logo = allButonTeams[i];
            logo.SetData(i);
            // Each listener captures its own logo, and clicking the already selected one does
            // nothing.
            logo.btnClick.onClick.AddListener(() =>
            {
                if (playerIndex == logo.index)
                {
                    return;
                }

                playerIndex = logo.index;
                ShowPlayerByIndex(playerIndex);
            });
        }
    }

    private void ShowPlayerByIndex(int index)
    {
        if (currentPlayer != null)
        {
            Destroy(currentPlayer);
        }

        if (playerNumber == 0)
        {
            return;
        }

        GameObject player = Instantiate(AssetModels.Instance.GetCharacterAvatarAsset(index).PrefabsModel,
            parentModel);
        player.transform.localScale = Vector3.one * 0.82f;
        player.transform.localPosition = new Vector3(-0.09243247f, 0.575f, -0.02894764f);
        player.transform.eulerAngles = new Vector3(0, -45, 0);
        player.GetComponentInChildren<Animator>().runtimeAnimatorController = animator;
        currentPlayer = player;

        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }

        selectedLogo = allButonTeams[index];
        selectedLogo.Select();

        // The Unity truth check skips this when there is no logo yet or it has been destroyed.
        if (currentLogo)
        {
            // temp keeps the old logo for the delayed destroy, because currentLogo is replaced at
            // the end of this method before the delay ends.
            var temp = currentLogo;
            temp.onFadeout();
            CoroutineUtils.CreateCoroutine(currentLogo.interval, () => { Destroy(temp.gameObject); });
        }

        // Position comes from logoPos in world space, but scale is copied from its local scale.
        var newLogo = Instantiate(logoPrefab, parentModel);
        newLogo.transform.position = logoPos.position;
        newLogo.transform.localScale = logoPos.localScale;
        newLogo.sprite = AssetModels.Instance.GetCharacterAvatarAsset(index).LogoBlack;
        // The component is looked up on the new logo so that the next switch can fade it out.
        currentLogo = newLogo.GetComponent<JCL_teamSelEmb>();
    }

    public void OnBackPlayer()
    {
        if (playerIndex == 0)
        {
            return;
        }

        playerIndex--;
        ShowPlayerByIndex(playerIndex);
        // The sound plays only when the index changed; at either end the method returns first.
        SoundManager.Instance.Play(SoundManager.Sound.SELECT);
    }

    public void OnNextPlayer()
    {
        if (playerIndex == (playerNumber - 1))
        {
            return;
        }

        playerIndex++;
        ShowPlayerByIndex(playerIndex);
        SoundManager.Instance.Play(SoundManager.Sound.SELECT);
    }

    private void OnClickBack()
    {
        SceneManager.LoadScene("HomeScene");
    }

    private void OnClickNext()
    {
        BLEManager.Instance.IsDemo = false;
        PlayerManager.Instance.IndexAvatarLocal = playerIndex;

        PlayerPrefs.SetInt("SELECTED_AVATAR", playerIndex);
        PlayerPrefs.Save();

        // Next sends READY with true and locks the button; Demo sends it without a value and
        // leaves the button as it is.
        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString(), true);
        isReady = true;
        btnNextScreen.GetComponentInChildren<Text>().text = "Waiting...";
        btnNextScreen.interactable = false;
        SceneManager.LoadScene("GameScene");
    }

    private void OpenConnectDeviceScreen()
    {
        // Opens the local connectDevice object rather than going through ScreenManager.
        connectDevice.gameObject.SetActive(true);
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

        SceneManager.LoadScene("GameScene");
    }

    private void OnGetConnectionStatus(string deviceName, int status)
    {
        if (status == 2)
        {
            btnNextScreen.interactable = true;
        }
    }

    private void OnDestroy()
    {
        // Guards against BLEManager having been destroyed first during teardown.
        if (BLEManager.Instance)
            BLEManager.Instance.OnGetConnectionStatus -= OnGetConnectionStatus;
    }
}
