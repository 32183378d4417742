/*
 * Lets the user pick a character avatar from logo buttons or with the arrow and WASD keys; each
 * change replaces the displayed 3D model and a logo sprite under parentModel. playerIndex is the
 * single selection state: it is read from PlayerPrefs on start and written back, along with
 * PlayerManager's index, in OnClickNext. Start sets playerNumber before ShowListLogos because that
 * method wires only buttons below this count. The model is hidden and shown with the screen rather
 * than rebuilt.
 */
using MoreLinq;
using UnityEngine;
using UnityEngine.UI;

public class NewAccount5Screen : MonoBehaviour
{
    [SerializeField] private LogoItemV2[] allButonTeams;
    [SerializeField] private RuntimeAnimatorController animator;
    [SerializeField] private Transform parentModel;
    [SerializeField] private SpriteRenderer logoPrefab;
    [SerializeField] private Transform logoPos;
    
    /// <summary>
    /// Selected character index; OnBackPlayer and OnNextPlayer keep it between 0 and playerNumber -
    /// 1.
    /// </summary>
    private int playerIndex;
    private int playerNumber;
    private GameObject currentPlayer;
    private LogoItemV2 selectedLogo;
    private WELVOVEX_teamSelEmb currentLogo;

    private void OnEnable()
    {
        currentPlayer?.SetActive(true);
    }

    private void OnDisable()
    {
        currentPlayer?.SetActive(false);
    }


    private void Start()
    {
        playerNumber = AssetModels.Instance.TotalCharacter;

        ShowListLogos();

        playerIndex = PlayerPrefs.GetInt("SELECTED_AVATAR", 0);
        ShowPlayerByIndex(playerIndex);

        // Gives UI focus to the button of the restored character.
        allButonTeams[playerIndex].btnClick.Select();
    }


    private void Update()
    {
        // Returns after handling, so a frame with both directions pressed only moves back.
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.W))
        {
            OnBackPlayer();
            return;
        }

        if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.S))
        {
            OnNextPlayer();
            return;
        }
    }

    private void ShowListLogos()
    {
        for (int i = 0; i < allButonTeams.Length; i++)
        {
            // Buttons at or beyond the character count get no data and no listener.
            if (i >= playerNumber)
            {
                break;
            }

            // Captured per iteration, so each listener compares against its own button's index.
            var logo = allButonTeams[i];
            logo.SetData(i);
            logo.btnClick.onClick.AddListener(() =>
            {
                // Clicking the button that is already selected does nothing.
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

        // With no characters the old model is still destroyed, but nothing replaces it.
        if (playerNumber == 0)
        {
            return;
        }


        var character = AssetModels.Instance.GetCharacterAvatarAsset(index);
        var newPlayer = Instantiate(character.PrefabsModel, parentModel);
        newPlayer.transform.localScale = Vector3.one * 0.82f;
        newPlayer.transform.localPosition = new Vector3(-0.09243247f, 0.575f, -0.02894764f);
        newPlayer.transform.eulerAngles = new Vector3(0f, -45f, 0f);

        var _animator = newPlayer.GetComponentInChildren<Animator>();
        _animator.runtimeAnimatorController = animator;

        currentPlayer = newPlayer;

        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }

        selectedLogo = allButonTeams[index];
        selectedLogo.Select();

        // The old logo fades out and is destroyed after its interval while the new one is created
        // at once, so the two can overlap briefly.
        if (currentLogo)
        {
            var _temp = currentLogo;
            _temp.onFadeout();
            CoroutineUtils.CreateCoroutine(currentLogo.interval, () => Destroy(_temp.gameObject));
        }

        var _logoInstance = Instantiate(logoPrefab, parentModel);
        // Position is copied in world space from logoPos, while scale is copied from its local
        // scale.
        _logoInstance.transform.position = logoPos.position;
        _logoInstance.transform.localScale = logoPos.localScale;
        _logoInstance.sprite = AssetModels.Instance.GetCharacterAvatarAsset(index).LogoBlack;
        currentLogo = _logoInstance.GetComponent<WELVOVEX_teamSelEmb>();
    }



    public void OnBackPlayer()
    {
        // Stops at the first character; selection does not wrap.
        if (playerIndex == 0)
        {
            return;
        }
        playerIndex--;
        ShowPlayerByIndex(playerIndex);
        SoundManager.Instance.Play(SoundManager.SoundType.HEART_BEAT);
    }

    public void OnNextPlayer()
    {
        // Stops at the last character; with playerNumber 3 the index tops out at 2.
        if (playerIndex == playerNumber - 1)
        {
            return;
        }
        playerIndex++;
        ShowPlayerByIndex(playerIndex);
        SoundManager.Instance.Play(SoundManager.SoundType.HEART_BEAT);
    }


    private void OnClickBack()
    {
        
    }

    private void OnClickNext()
    {
        // Commits the choice to PlayerManager and PlayerPrefs; Start reads the saved value the
        // next time.
        SingletonMonoBehaviour<PlayerManager>.Instance.IndexAvatarLocal = playerIndex;
        PlayerPrefs.SetInt("SELECTED_AVATAR", playerIndex);
        PlayerPrefs.Save();
    }

    public int GetTeamId() {
        Debug.Log($"Selected: {playerIndex}");
        return playerIndex;
    }
}
