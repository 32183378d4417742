/*
 * Runs a multi-step account sign-up wizard in which one child screen of listScreenNewAccount is
 * active at a time and currentScreen holds its position in that list. OnNextScreen validates the
 * active screen and then moves forward; OnBackScreen moves back or leaves to the title scene. The
 * email and token steps wait for server checks through RunRequest, which sets isRequesting so
 * repeat Next presses are ignored until the check finishes. A successful token check also fetches
 * the free avatar and bicycle lists that the gender step passes on to the skin screens.
 * SendRegister then collects every screen's values into one register request.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Net;
using Mirabo;
using UnityEngine.SceneManagement;
using LucidSight;
using UnityEngine.Networking;
using UnityEngine.UI;
using UniRx.Async;
using WorldTime;

public class RegisterScreen : MonoBehaviour
{
    /// <summary>
    /// Ordered wizard pages; list position is what every ScreenIndex cast refers to, so the order
    /// set in the inspector must match the indices used below.
    /// </summary>
    [SerializeField]
    private List<GameObject> listScreenNewAccount;

    [SerializeField]
    private Button btnRegister;

    [SerializeField]
    private Button btnBack;

    [SerializeField]
    private Button btnNext;

    [SerializeField] 
    private Button btnDefault;

    [SerializeField] 
    private Transform parentModel;

    [SerializeField] private GameObject AvatarCam;
    [SerializeField] private GameObject BikeCam;

    // Whether to activate this or not on mobile.
    [SerializeField] private bool forMobile = false;

    /// <summary>
    /// Stored only after EmailCheck finds the address unused, and later URL-encoded for the token
    /// check.
    /// </summary>
    private string registerMail;

    /// <summary>
    /// Index of the active page; it only changes together with deactivating the old page and
    /// activating the new one.
    /// </summary>
    private int currentScreen = 0;
    /// <summary>
    /// True while an email or token check started through RunRequest is awaiting, so OnNextScreen
    /// (and with it the Enter key) does nothing until it returns.
    /// </summary>
    private bool isRequesting;

    /// <summary>
    /// Filled by GetStoreData after token verification and handed to the skin screens when leaving
    /// page 3.
    /// </summary>
    private Bicycle[] m_bicycleStores;
    private Avatar[] m_avatarStores;

    /// <summary>
    /// Numbered after list positions, not after the screen component names: NEW_ACCOUNT_2 holds
    /// NewAccount1Screen, NEW_ACCOUNT_7 and NEW_ACCOUNT_8 both hold NewAccount4Screen.
    /// </summary>
    private enum ScreenIndex
    {
        NEW_ACCOUNT_0 = 0,
        NEW_ACCOUNT_1 = 1,
        NEW_ACCOUNT_2 = 2,
        NEW_ACCOUNT_3 = 3,
        NEW_ACCOUNT_4 = 4,
        NEW_ACCOUNT_5 = 5,
        NEW_ACCOUNT_6 = 6,
        NEW_ACCOUNT_7 = 7,
        NEW_ACCOUNT_8 = 8,
    }

    #region Init
    private void Awake()
    {
        // Desactivate on mobile for now.
        gameObject.SetActive(forMobile);

        // OAuth registration already has its email, so the email and token pages (0 and 1) are
        // skipped by starting at page 2, the password page.
        if (RuntimeData.isOauthRegister)
        {
            listScreenNewAccount[currentScreen].SetActive(false);
            currentScreen = (int)ScreenIndex.NEW_ACCOUNT_2;
            listScreenNewAccount[currentScreen].SetActive(true);
        }
    }

    void Start()
    {
        // Clears any icon path left from an earlier session before the wizard starts.
        PlayerPrefs.SetString("AvaIconPathRes","");
        btnBack.onClick.AddListener(OnBackScreen);
        btnNext.onClick.AddListener(OnNextScreen);
        btnRegister.onClick.AddListener(OnRegisterClick);
        btnDefault.onClick.AddListener(onDefaultClick);
        ShowModel();
    }

    void Update()
    {
        // Enter acts like the Next button, except while a popup is open, so confirming a popup
        // does not also advance the page.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (UIPopupManager._isShowPopup) return;
            OnNextScreen();
        }
    }
    #endregion
    #region Perform
    /// <summary>
    /// Places a blank player model under parentModel, dressed in the body and bike materials of
    /// character avatar asset 1, as the preview the skin pages show.
    /// </summary>
    public void ShowModel()
    {
        GameObject go =
            Instantiate(AssetModels.Instance.BlankPlayerModel, parentModel);
        Material bodyMat = AssetModels.Instance.GetCharacterAvatarAsset(1).BodyMaterial;
        Material bikeMat = AssetModels.Instance.GetCharacterAvatarAsset(1).BikeMaterial;
        go.GetComponent<CustomPlayer>().SetupPlayer(bodyMat, bikeMat, true, false, false);
    }

    /// <summary>
    /// On page 7 resets the avatar skin, on page 8 the bike skin, then advances; on the last page
    /// OnNextScreen starts registration instead of advancing.
    /// </summary>
    private void onDefaultClick()
    {
        if (currentScreen == (int) ScreenIndex.NEW_ACCOUNT_7)
        {
            listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_7].GetComponent<NewAccount4Screen>()
                .setDefaultSkin(true, false);
        }

        if (currentScreen == (int) ScreenIndex.NEW_ACCOUNT_8)
        {
            listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_8].GetComponent<NewAccount4Screen>()
                .setDefaultSkin(false, true);
        }
        OnNextScreen();
    }

    private void OnRegisterClick()
    {
        SendRegister().Forget();
    }

    /// <summary>
    /// Reads each page's component by list position and posts one register request. The password
    /// comes from page 2 even for OAuth sign-ups, while the email comes from RuntimeData.OauthMail
    /// in that case.
    /// </summary>
    private async UniTask SendRegister()
    {
        NewAccount0Screen newAccount0 = listScreenNewAccount[(int)ScreenIndex.NEW_ACCOUNT_0].GetComponent<NewAccount0Screen>();
        NewAccount1Screen newAccount1 = listScreenNewAccount[(int)ScreenIndex.NEW_ACCOUNT_2].GetComponent<NewAccount1Screen>();
        NewAccount2_0Screen newAccount2_0 = listScreenNewAccount[(int)ScreenIndex.NEW_ACCOUNT_3].GetComponent<NewAccount2_0Screen>();
        NewAccount2Screen newAccount2 = listScreenNewAccount[(int)ScreenIndex.NEW_ACCOUNT_4].GetComponent<NewAccount2Screen>();
        NewAccount2_1Screen newAccount2_1 = listScreenNewAccount[(int)ScreenIndex.NEW_ACCOUNT_5].GetComponent<NewAccount2_1Screen>();
        NewAccount3Screen newAccount3 = listScreenNewAccount[(int)ScreenIndex.NEW_ACCOUNT_6].GetComponent<NewAccount3Screen>();
        NewAccount4Screen newAccount4 = listScreenNewAccount[(int)ScreenIndex.NEW_ACCOUNT_7].GetComponent<NewAccount4Screen>();
        NewAccount4Screen newAccount5 = listScreenNewAccount[(int)ScreenIndex.NEW_ACCOUNT_8].GetComponent<NewAccount4Screen>();

        PostRegisterRequest.PostObject RegisterRequestData = new PostRegisterRequest.PostObject()
        {
            Email = RuntimeData.isOauthRegister ? RuntimeData.OauthMail :newAccount0.GetNewEmail(),
            Password = newAccount1.GetNewPassword(),
            Gender = newAccount2_0.GetGender(),
            BirthDay = newAccount2.GetBirthDay(),
            NationalityId = newAccount2.GetCountry(),
            Height = newAccount2_1.GetHeight(),
            Weight = newAccount2_1.GetWeight(),
            Nickname = newAccount3.GetNickName(),
            IconId = newAccount3.GetIcon(),
            IconUrl = null,
            Introduction = String.Empty,
            TeamId = 0,
            Title = "a",
            AvatarId = newAccount4.GetStoreId(),
            BicycleID = newAccount5.GetStoreId(),
            BicycleFrameColor = newAccount5.GetBikeColor()
            
        };
        
        Tuple<bool, string> registerResponse = await Networking.Api.Auth.Register(RegisterRequestData);

        // Item1 is the success flag and Item2 the server message used on failure.
        if (registerResponse.Item1)
        {
            // REMEMBER_ME is cleared right away and only set back to 1 once the user confirms the
            // success popup, together with the auto-login data used by the title scene.
            PlayerPrefs.SetInt("REMEMBER_ME", 0);
            
            UIPopupManager.CreatePopup<UIPopupBase>(StringManager.REGISTER_SUCCESS, () =>
            {
                PlayerPrefs.SetInt("AutoLogin", 1);
                PlayerPrefs.SetString("USER_EMAIL", RegisterRequestData.Email);
                PlayerPrefs.SetString("USER_PASSWORD", newAccount1.GetNewPassword());
                PlayerPrefs.SetInt("REMEMBER_ME", 1);
                PlayerPrefs.SetInt("UpImageRegister", newAccount3.IsUploadAvatar ? 1: 0);
                SceneManager.LoadScene("TitleScene");
            }).SetTitle(StringManager.TITLE_REGISTER_SUCCESS);
            
            // Icon index and nickname are saved immediately, before the popup is dismissed.
            PlayerPrefs.SetInt("ICON_INDEX", RegisterRequestData.IconId);
            PlayerPrefs.SetString("NICKNAME", RegisterRequestData.Nickname);
            
        }
        
        else 
        {
            // A failed request with a nickname over 16 characters shows a fixed length message
            // instead of the server's reply.
            if(newAccount3.GetNickName().Length > 16)
            {
                UIPopupManager.CreatePopup<UIPopupBase>("16文字までに入力してください。", () =>
                {
                    Debug.Log("Click button Yes");
                }).SetTitle("ニックネーム入力");
            }
            else
            {
                // A null server message becomes an empty popup text.
                UIPopupManager.CreatePopup<UIPopupBase>(registerResponse.Item2 ?? "", () =>
                {
                    Debug.Log("Click button Yes");
                }).SetTitle(StringManager.TITLE_REGISTER_FAIL);
            }
        }
    }

    /// <summary>
    /// Steps back one page and resets the buttons: Register is hidden, Next shown, Default and the
    /// avatar or bike camera shown only on pages 7 and 8.
    /// </summary>
    public void OnBackScreen()
    {
        // Back from the first page leaves the wizard without saving anything.
        if (currentScreen == (int)ScreenIndex.NEW_ACCOUNT_0)
        {
            SceneManager.LoadScene("TitleScene");
            return;
        }

        if (RuntimeData.isOauthRegister)
        {
            // For OAuth, page 2 is the first page shown (see Awake), so Back from it also returns
            // to the title scene instead of showing the skipped token page.
            if (currentScreen == (int) ScreenIndex.NEW_ACCOUNT_2)
            {
                SceneManager.LoadScene("TitleScene");
                return;
            }
        }

        listScreenNewAccount[currentScreen].SetActive(false);
        currentScreen--;
        listScreenNewAccount[currentScreen].SetActive(true);

        btnRegister.gameObject.SetActive(false);
        btnNext.gameObject.SetActive(true);
        btnDefault.gameObject.SetActive(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_7 ||
                                        currentScreen == (int)ScreenIndex.NEW_ACCOUNT_8);
        
        AvatarCam.SetActive(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_7);
        BikeCam.SetActive(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_8);
    }

    /// <summary>
    /// A null reply from the email check means the address can be used: the wizard advances and
    /// keeps the address in registerMail. Any other reply shows a popup and stays on the page.
    /// </summary>
    protected virtual async UniTask EmailCheck(string email)
    {
        string emailExists = await  Networking.Api.Auth.EmailCheck(new PostEmailVerifyRequest.PostObject()
        {
            Email = email
        });

        if (emailExists == null)
        {
            listScreenNewAccount[currentScreen].SetActive(false);
            currentScreen++;
            listScreenNewAccount[currentScreen].SetActive(true);
            registerMail = email;
        }
        else
        {
            UIPopupManager.CreatePopup<UIPopupBase>("入力されたメールアドレスは既に使用されているか存在しません", null)
                .SetTitle(StringManager.TITLE_REGISTER_FAIL);
        }
    }

    /// <summary>
    /// On success advances past the token page and starts the store fetch without awaiting it, so
    /// the wizard is not held up by the store requests.
    /// </summary>
    protected virtual async UniTask TokenCheck(string token, string email)
    {
        bool isVerify = await Networking.Api.Auth.TokenCheck(token, email);
        if(isVerify)
        {
            listScreenNewAccount[currentScreen].SetActive(false);
            currentScreen++;
            listScreenNewAccount[currentScreen].SetActive(true);
            GetStoreData().Forget();
            return;
        }
        
        UIPopupManager.CreatePopup<UIPopupBase>(StringManager.TOKEN_VERIFY_FAIL, null)
            .SetTitle(StringManager.TOKEN_VERIFY_FAIL);
    }
    #endregion
    #region Onclick
    /// <summary>
    /// Runs both store requests at once and waits for both; each result is stored in its own field
    /// as it arrives.
    /// </summary>
    private async UniTask GetStoreData()
    {
        await UniTask.WhenAll(GetAvatarStore(), GetBicycleStore());
    }

    private async UniTask GetAvatarStore()
    {
        Avatar[] avatars = await  Networking.Api.Store.GetFreeAvatarStoreList();
        
        m_avatarStores = avatars;
    }

    private async UniTask GetBicycleStore()
    {
        Bicycle[] bicycles = await Networking.Api.Store.GetFreeBicycleStoreList();
        
        m_bicycleStores = bicycles;
    }
    
    /// <summary>
    /// Marks a request in flight for its duration; the finally block clears the flag even if the
    /// request throws, so Next cannot stay blocked.
    /// </summary>
    private async UniTask RunRequest(UniTask request)
    {
        isRequesting = true;
        try
        {
            await request;
        }
        finally
        {
            isRequesting = false;
        }
    }

    /// <summary>
    /// Validates the active page and moves forward one page. Pages 0 and 1 instead start an async
    /// server check and return; the check itself advances the page when it passes.
    /// </summary>
    public void OnNextScreen()
    {
        if (isRequesting) return;

        // On the last list entry Next submits the registration; with nine pages that is index 8.
        if (currentScreen >= listScreenNewAccount.Count - 1)
        {
            Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA");
            OnRegisterClick();
            return;
        }

        // Move to next screen

        // Email and token input screen
        if (currentScreen == 0)
        {
            NewAccount0Screen newAccount0 = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_0].GetComponent<NewAccount0Screen>();
            if (!newAccount0.CheckField())
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, null)
                    .SetTitle(StringManager.TITLE_REGISTER_FAIL);
                return;
            }

            if (!newAccount0.CheckInput())
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.EMAIL_NOT_MATCH, null)
                    .SetTitle(StringManager.TITLE_REGISTER_FAIL);
                return;
            }

            // Checks run in order (fields filled, the two entries match, email format) and the
            // first failure stops with its own popup.
            if (!newAccount0.CheckMailFormat())
            {
                UIPopupManager.CreatePopup<UIPopupBase>("メールアドレスの形式が正しくありません", null)
                    .SetTitle("メールアドレスが無効な形式です。");
                return;
            }

            RunRequest(EmailCheck(newAccount0.GetNewEmail())).Forget();
            return;
        }
        else if (currentScreen == 1)
        {
            NewAccount0_1Screen newAccount1 = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_1].GetComponent<NewAccount0_1Screen>();
            if (!newAccount1.CheckField())
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, null)
                    .SetTitle(StringManager.TOKEN_VERIFY_FAIL);
                return;
            }
            // The stored email is URL-encoded before it goes out with the token.
            RunRequest(TokenCheck(newAccount1.GetToken(), WebUtility.UrlEncode(registerMail))).Forget();
            return;
        }
        else if (currentScreen == 2)
        {
            NewAccount1Screen newAccount1 = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_2].GetComponent<NewAccount1Screen>();
            if (!newAccount1.CheckField())
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, null)
                    .SetTitle(StringManager.TITLE_REGISTER_FAIL);
                return;
            }

            if (!newAccount1.CheckInput())
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.PASSWORD_NOT_MATCH, null)
                    .SetTitle(StringManager.TITLE_REGISTER_FAIL);
                return;
            }

            if (!newAccount1.ValidatePassword())
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.PASSWORD_INVALID_FORMAT, null)
                    .SetTitle(StringManager.TITLE_REGISTER_FAIL);
                return;
            }
        }
        else if (currentScreen == 3)
        {
            // Leaving the gender page prepares both skin pages: gender value 1 is passed as true,
            // and the store lists fetched after the token check are handed over.
            NewAccount2_0Screen newAccount2_0 = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_3].GetComponent<NewAccount2_0Screen>();
            NewAccount4Screen newAccount4 = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_7].GetComponent<NewAccount4Screen>();
            NewAccount4Screen newAccount5 = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_8].GetComponent<NewAccount4Screen>();
            
            newAccount4.SetGender( (newAccount2_0.GetGender() == 1) ? true : false );
            newAccount4.SetAvatarStoreList(m_avatarStores);
            
            newAccount5.SetGender((newAccount2_0.GetGender() == 1) ? true : false );
            newAccount5.SetBicycleStoreList(m_bicycleStores);
        }
        else if (currentScreen == 4)
        {
            NewAccount2Screen newAccount2 = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_4].GetComponent<NewAccount2Screen>();
            // An unparsable birthday skips this check; only a parsed date later than now blocks
            // advancing.
            if (DateTime.TryParse(newAccount2.GetBirthDay(), out DateTime birthday))
            {
                if (birthday > DateTime.Now)
                {
                    UIPopupManager.CreatePopup<UIPopupBase>("将来の日付は設定できません", null)
                        .SetTitle("登録に失敗しました");
                    return;
                }
            }
        }
        else if (currentScreen == 6)
        {
            NewAccount3Screen newAccount3 = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_6].GetComponent<NewAccount3Screen>();
            if (!newAccount3.CheckField())
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, null)
                    .SetTitle(StringManager.TITLE_REGISTER_FAIL);
                return;
            }
        }

        // Common advance for pages that passed validation: swap the active page, then show Default
        // and the matching camera only on pages 7 and 8.
        listScreenNewAccount[currentScreen].SetActive(false);
        currentScreen++;
        listScreenNewAccount[currentScreen].SetActive(true);
        btnDefault.gameObject.SetActive(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_7 ||
                                        currentScreen == (int)ScreenIndex.NEW_ACCOUNT_8);
        AvatarCam.SetActive(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_7);
        BikeCam.SetActive(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_8);
        // Reaching page 8 swaps Next for Register.
        if (currentScreen == 8)
        {
            btnRegister.gameObject.SetActive(true);
            btnNext.gameObject.SetActive(false);
            return;
        }
        

        btnRegister.gameObject.SetActive(false);
        btnNext.gameObject.SetActive(true);
    }
    #endregion
}
