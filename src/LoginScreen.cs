/*
 * Runs the sign-in screen: login with email and password, social OAuth login in an embedded web
 * view, switching to the password-reset panel, and remembered credentials kept in PlayerPrefs. A
 * password login goes through SendLogin, which loads this user's new-status repositories, fetches
 * store, ranking, user and mission data, and then calls LoadToTop to open TopScene and save the
 * credentials. A social button loads a provider page in the web view. When a page whose URL holds
 * Config.Domain + "api/health?token=" finishes loading, its query is split into tokens and a mail
 * flag, and that flag chooses TopScene or Register. Update sends the Enter key to the active panel
 * and repaints the background every frame. The code shares state through RuntimeData.user and the
 * PlayerPrefs keys USER_ID, USER_PASSWORD, REMEMBER_ME, AutoLogin and AvaIconPath.
 */
using DIG.UI.UIAdaptive;
using DIG.UI.UIAdaptiveTween;
using static Networking.Api;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UniRx.Async;
using RBLib;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuplex.WebView;
using Zenject;
using UniRx;

public class LoginScreen : MonoBehaviour
{
    /// <summary>
    /// ログインフォーム
    /// </summary>
    [SerializeField]
    Button btnLogin = default;
    /// <summary>
    /// パスワード再発行
    /// </summary>
    [SerializeField]
    Button btnResetPassword = default;
    /// <summary>
    /// 新規登録フォーム
    /// </summary>
    [SerializeField]
    Button btnRegister = default;
    [SerializeField]
    Button Twitter = default, Facebook = default, Google = default;
    [SerializeField]
    GameObject WebviewObj = default;
    /// <summary>
    /// Login prefab part
    /// </summary>
    [SerializeField]
    InputField inputUserID = default;
    [SerializeField]
    InputField inputPassword = default;
    [SerializeField]
    GameObject loading = default;
    [SerializeField]
    Toggle toggleRememberMe = default;
    [SerializeField]
    Button showPassword = default;
    [SerializeField]
    GameObject imageShow = default, imageHide = default;
    [SerializeField]
    GameObject resetPWPanel = default;

    /// <summary>
    /// Start finds this among WebviewObj's children, inactive ones included. OnClickSocial uses its
    /// WebView only after WaitUntilInitialized.
    /// </summary>
    CanvasWebViewPrefab canvasWebViewPrefab;
    /// <summary>
    /// The first Button under WebviewObj, shown and hidden together with the web view.
    /// </summary>
    GameObject btnCloseWebView;

    /// <summary>
    /// IsSuccessLogin empties this on every check and sets it to the full health URL on a match,
    /// and GetInfoFromToken splits its query by hand.
    /// </summary>
    string PageUrl;
    /// <summary>
    /// Selects the Twitter layout of the result query, which carries two more values after the mail
    /// flag.
    /// </summary>
    bool isTwitterLogin = false;
    /// <summary>
    /// Limits the load-finished handler to one subscription for the lifetime of this component,
    /// however many social buttons are clicked.
    /// </summary>
    bool isOauthHandlerAdded = false;

    [SerializeField]
    RawImage WebRenderer = default;
    [SerializeField]
    GameObject WebLoadImage = default;

    [SerializeField]
    bool isStgBuild = false;

    [Inject]
    readonly StoreNewStatusRepository m_storeNewStatusRepository;
    [Inject]
    readonly GarageNewStatusRepository m_garageNewStatusRepository;
    [Inject]
    readonly MissionNewStatusRepository m_missionNewStatusRepository;
    [Inject]
    readonly RemoteResourceResolver remoteResourceResolver;

    ForgetPasswordScreen forgetPassword;
    GameObject panelLogin;
    Image bgGroup;
    Sprite defaultImgGroup, defaultImgForgetPW;
    GameObject forgetPw;

    private void Awake()
    {
        // "Firt" is 0 only until this block has run, so DeleteAll wipes every stored key once, on
        // the first launch, before the remember-me values below are read.
        if (PlayerPrefs.GetInt("Firt", 0) == 0)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("Firt", 1);
        }

        // A missing key reads as 1, so remember-me starts on and a fresh install fills both fields
        // with empty strings.
        toggleRememberMe.isOn = PlayerPrefs.GetInt("REMEMBER_ME", 1) == 1 ? true : false;

        if (toggleRememberMe.isOn == true)
        {
            inputUserID.text = PlayerPrefs.GetString("USER_ID", "");
            inputPassword.text = PlayerPrefs.GetString("USER_PASSWORD", "");
        }

        // The sprite is captured before Update starts swapping it, so it can be restored whenever
        // no remote title sprite is available.
        bgGroup = transform.GetChild(0).GetComponent<Image>();
        defaultImgGroup = bgGroup.sprite;
    }

    void Start()
    {
        // LoadToTop resets AutoLogin to 0 after a successful login, so the loading cover appears
        // only until the next login succeeds.
        if (PlayerPrefs.GetInt("AutoLogin", 0) == 1)
        {
            loading.SetActive(true);
        }
        else
        {
            loading.SetActive(false);
        }

        btnLogin.onClick.AddListener(OnClickLogin);
        btnRegister.onClick.AddListener(OnRegisterClick);
        btnResetPassword.onClick.AddListener(onClickResetPassword);

        SoundManager.Instance.PlayBackgroundMusic(0);

        canvasWebViewPrefab = WebviewObj.GetComponentInChildren<CanvasWebViewPrefab>(true);

        // Each provider flow starts under Config.Domain and is considered finished when the web
        // view reaches api/health on the same domain.
        string fbLink = Config.Domain + "api/facebook";
        string twLink = Config.Domain + "api/twitter";
        string ggLink = Config.Domain + "api/google";

        btnCloseWebView = WebviewObj.GetComponentInChildren<Button>(true).gameObject;

        Facebook.onClick.AddListener(() => OnClickSocial(fbLink).Forget());
        Google.onClick.AddListener(() => OnClickSocial(ggLink).Forget());

        // OnClickSocial clears the flag before its first await, so setting it after the call still
        // leaves it true by the time the result URL is parsed.
        Twitter.onClick.AddListener(() =>
        {
            OnClickSocial(twLink).Forget();
            isTwitterLogin = true;
        });

        forgetPassword = resetPWPanel.GetComponent<ForgetPasswordScreen>();
        panelLogin = GetComponent<StartScreen>().ReturnLoginPanel();

        // Cleared here so that only a social login whose mail flag contains "true" opens Register
        // in OAuth mode.
        RuntimeData.isOauthRegister = false;

        if (forgetPassword)
        {
            forgetPw = forgetPassword.gameObject;
            defaultImgForgetPW = forgetPw.GetComponent<Image>().sprite;
        }

        // This path sends USER_EMAIL as the login name, not USER_ID.
        if (PlayerPrefs.GetInt("AutoLogin", 0) == 1)
        {
            loading.SetActive(true);
            AutoLoginRegister();
        }
    }

    void Update()
    {
        // Enter does nothing while a popup or the web view is open. It requests a reset token when
        // the reset panel is showing, and otherwise logs in from the login panel.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            if (UIPopupManager._isShowPopup == false)
            {
                if (WebviewObj.IsActive())
                {
                    return;
                }
                else if (resetPWPanel.IsActive())
                {
                    forgetPassword.OnRequestToken();
                }
                else if (panelLogin.IsActive() && inputUserID.text != null && inputPassword != null)
                {
                    OnClickLogin();
                }
            }
        }

        // Runs every frame: the background turns black while loading. Otherwise it shows either
        // the forget-password sprite or the title sprite.
        if (loading.activeSelf)
        {
            bgGroup.color = Color.black;
        }
        else
        {
            // The reset panel's own image is moved onto the shared background and then hidden, and
            // it is shown again once the panel closes.
            if (forgetPw.activeSelf)
            {
                bgGroup.sprite = defaultImgForgetPW;
                bgGroup.color = Color.white;
                forgetPw.GetComponent<Image>().enabled = false;
            }
            else
            {
                bgGroup.sprite = remoteResourceResolver.TitleSprite != null ? remoteResourceResolver.TitleSprite : defaultImgGroup;
                bgGroup.color = Color.white;
                forgetPw.GetComponent<Image>().enabled = true;
                loading.GetComponent<Image>().enabled = true;
            }
        }
    }

    private void OnEnable()
    {
        // This is checked because OnEnable runs before Start, which uses the instance without a
        // check.
        if (SoundManager.Instance)
        {
            SoundManager.Instance.PlayBackgroundMusic(0);
            SoundManager.Instance.gotSoundAdmin = false;
        }
    }

    private void OnDisable()
    {
    }

    public void CloseWebView()
    {
        btnCloseWebView.SetActive(false);
        WebviewObj.SetActive(false);
    }

    private void OpenWebView()
    {
        btnCloseWebView.SetActive(true);
        WebviewObj.SetActive(true);
    }

    /// <summary>
    /// Reads the email from the payload of a dot-separated token. The text between the first two
    /// dots is base64url, so '_' and '-' are swapped back and padding is added up to a multiple of
    /// four. For example, 22 characters give 22 % 4 = 2, so "==" is appended to make 24. The bytes
    /// are then decoded as UTF-8 JSON into decodedData.
    /// </summary>
    private void GetMailFromToken(string EncodedData, out string mail)
    {
        int firstPosition = EncodedData.IndexOf(".", StringComparison.Ordinal);
        int secondPosition = EncodedData.IndexOf('.', EncodedData.IndexOf('.') + 1);

        string result = EncodedData.Substring(firstPosition + 1, secondPosition - firstPosition - 1);
        result = result.Replace('_', '/');
        result = result.Replace('-', '+');

        switch (result.Length % 4)
        {
            case 0:
                break;
            case 2:
                result += "==";
                break;
            case 3:
                result += "=";
                break;
        }
        Debug.Log(result);

        byte[] Data = Convert.FromBase64String(result);
        string json = System.Text.Encoding.UTF8.GetString(Data);
        Debug.Log("res: " + json);

        var data = JsonConvert.DeserializeObject<decodedData>(json);
        mail = data.email;
    }

    /// <summary>
    /// Splits PageUrl by counting '=' and '&amp;'. For "…token=A&amp;r=B&amp;m=true", the first '='
    /// up to the first '&amp;' gives access token "A". The second '=' up to the second '&amp;'
    /// gives refresh token "B". Text after the third '=' gives the mail flag "true".
    /// </summary>
    protected async virtual UniTask GetInfoFromToken()
    {
        int first = PageUrl.IndexOf("=", StringComparison.Ordinal);
        int sec = PageUrl.IndexOf("=", first + 1);
        int third = PageUrl.IndexOf("=", sec + 1);

        int fir = PageUrl.IndexOf("&", StringComparison.Ordinal);
        int sec2 = PageUrl.IndexOf("&", fir + 1);

        // Returns without changing RuntimeData when the query has no '&', or when the first '&'
        // comes before the first '='.
        if (fir - first - 1 < 0)
        {
            return;
        }

        string accesstoken = PageUrl.Substring(first + 1, fir - first - 1);
        string refreshtoken = PageUrl.Substring(sec + 1, sec2 - sec - 1);
        bool isMailExisted = false;

        // The out argument writes the decoded email straight into RuntimeData.OauthMail.
        GetMailFromToken(accesstoken, out RuntimeData.OauthMail);

        RuntimeData.user = new UserData();
        RuntimeData.user.AccessToken = accesstoken;
        RuntimeData.user.RefreshToken = refreshtoken;

        // In the Twitter layout, the mail flag ends at the third '&'. The Twitter access token
        // runs from the fourth '=' to the fourth '&', and the Twitter refresh token runs from the
        // fifth '=' to the end.
        if (isTwitterLogin)
        {
            int fir2 = PageUrl.IndexOf("=", third + 1);
            int sec3 = PageUrl.IndexOf("=", fir2 + 1);

            int first3 = PageUrl.IndexOf("&", sec2 + 1);
            int sec4 = PageUrl.IndexOf("&", first3 + 1);

            string mail = PageUrl.Substring(third + 1, first3 - third - 1);
            string tattoken = PageUrl.Substring(fir2 + 1, sec4 - fir2 - 1);
            string tartoken = PageUrl.Substring(sec3 + 1, PageUrl.Length - sec3 - 1);

            isMailExisted = mail.Contains("true");

            RuntimeData.user.TwitterAccessToken = tattoken.ToString();
            RuntimeData.user.TwitterRefreshToken = tartoken.ToString();
        }
        else
        {
            string mail = PageUrl.Substring(third + 1, PageUrl.Length - third - 1);
            isMailExisted = mail.Contains("true");
        }

        // A flag containing "true" sends the user to Register as an OAuth registration. Otherwise
        // all data is fetched in parallel and TopScene opens, and the PlayerPrefs writes after
        // LoadScene still run because the scene change happens on a later frame.
        if (!isMailExisted)
        {
            await UniTask.WhenAll(User.GetUserInfo(),
                                   Store.GetBicycleStoreList(),
                                   Store.GetAvatarStoreList(),
                                   Store.GetSpecialItemStoreList(),
                                   Rank.GetRankingPointList(),
                                   Store.GetHelmetStoreList(),
                                   Store.GetSubscriptionPlanList());
            SceneManager.LoadScene("TopScene");
            PlayerPrefs.SetInt("ICON_INDEX", RuntimeData.user.info.iconId);
            PlayerPrefs.SetString("NICKNAME", RuntimeData.user.info.nickname);
        }
        else
        {
            RuntimeData.isOauthRegister = true;
            SceneManager.LoadScene("Register");
        }
    }

    bool IsSuccessLogin()
    {
        PageUrl = string.Empty;
        // Any URL that contains the health prefix anywhere counts as a match.
        string CurrentPage = canvasWebViewPrefab.WebView.Url;
        string CheckURL = Config.Domain + "api/health?token=";

        if (CurrentPage.Contains(CheckURL))
        {
            PageUrl = canvasWebViewPrefab.WebView.Url;

            CloseWebView();
            GetInfoFromToken().Forget();

            return true;
        }

        return false;
    }

    private void CheckOauthLogin()
    {
        if (isOauthHandlerAdded)
        {
            return;
        }
        isOauthHandlerAdded = true;

        // The handler fires on every finished load, so each redirect through the provider's pages
        // is checked until the health URL appears.
        canvasWebViewPrefab.WebView.LoadProgressChanged += (sender, eventArgs) =>
        {
            if (eventArgs.Type == ProgressChangeType.Finished)
            {
                IsSuccessLogin();
            }
        };
    }

    protected async virtual UniTask OnClickSocial(string url)
    {
        // The Twitter button sets it again after this call.
        isTwitterLogin = false;
        OpenWebView();
        WebLoadImage.SetActive(true);

        // WaitUntilInitialized must complete before WebView is used.
        await canvasWebViewPrefab.WaitUntilInitialized();
        canvasWebViewPrefab.WebView.LoadUrl(url);

        await canvasWebViewPrefab.WebView.WaitForNextPageLoadToFinish();
        WebLoadImage.SetActive(false);

        // A first finished page that is already the result page is handled here. Any later page is
        // caught by the handler added below.
        if (IsSuccessLogin())
        {
            return;
        }

        CheckOauthLogin();
    }

    void OnClickLogin()
    {
        loading.SetActive(true);
        // As the quick start and the password reset do: the world room brings the notices.
        jp.co.galvivio.Application.RoomManagement.RoomManager.QuickConnect("WORLDROOM", null, jp.co.galvivio.Application.RoomManagement.Room.WORLD_ROOM);

        // SendLogin hides the loading cover itself on missing input or failure.
        SendLogin(inputUserID.text, inputPassword.text).Forget();
    }

    void onClickResetPassword()
    {
        panelLogin.SetActive(false);
        resetPWPanel.SetActive(true);
    }

    public void AutoLogin()
    {
        // Both auto paths send the stored password. An empty stored value stops at the
        // missing-value popup without making a request.
        SendLogin(PlayerPrefs.GetString("USER_ID", ""), PlayerPrefs.GetString("USER_PASSWORD", "")).Forget();
    }

    public void AutoLoginRegister()
    {
        SendLogin(PlayerPrefs.GetString("USER_EMAIL", ""), PlayerPrefs.GetString("USER_PASSWORD", "")).Forget();
    }

    public async UniTask SendLogin(string username, string password)
    {
        // Neither value may be empty: a popup is shown, the loading cover is hidden and no request
        // is sent.
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
        {
            UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, () =>
            {
                Debug.Log("Click button Yes");
            }).SetTitle(StringManager.TITLE_LOGIN_FAIL);

            loading.SetActive(false);

            return;
        }

        var loginResponse = await Networking.Api.Auth.Login(new PostLoginRequest.PostObject()
        {
            Email = username,
            Password = password
        });

        // Item1 is the success flag and Item2 is the server's message.
        if (loginResponse.Item1)
        {
            // USER_ID holds the last successful login, because LoadToTop writes it and a failure
            // empties it. A different account therefore clears the previous user's new-status data
            // before this user's data loads.
            if (username != PlayerPrefs.GetString("USER_ID", ""))
            {
                m_storeNewStatusRepository.DeleteData();
                m_garageNewStatusRepository.DeleteData();
                m_missionNewStatusRepository.DeleteData();
            }

            m_storeNewStatusRepository.Load(RuntimeData.user.info.userId);
            m_garageNewStatusRepository.Load(RuntimeData.user.info.userId);
            m_missionNewStatusRepository.Load(RuntimeData.user.info.userId);

            // All these requests run together, and the await ends only when every one of them has
            // completed.
            await UniTask.WhenAll(Networking.Api.Store.GetBicycleStoreList(),
                                  Networking.Api.Store.GetAvatarStoreList(),
                                  Networking.Api.Rank.GetRankingPointList(),
                                  Networking.Api.Store.GetHelmetStoreList(),
                                  Networking.Api.Store.GetSubscriptionPlanList(),
                                  Networking.Api.User.GetUserInfo());
            // As a claimed reward does: the missions that the mission screen and home read.
            await UIScrollItemMission.GetDailyMissions();

            Debug.Log("ALLLLLLLLLLLLLLLLLLLLLLLLLLL " + PlayerPrefs.GetString("AvaIconPath", ""));

            // After registration, the preview icon is uploaded as a JPEG and, on success, SaveData
            // stores the icon URL. SaveData is not awaited, so TopScene may load first. The flag
            // is reset whatever the upload result, and the loading cover stays on along this path.
            if (PlayerPrefs.GetInt("UpImageRegister", 0) == 1)
            {
                if (await Networking.Api.Auth.FacebookUpload(
                        remoteResourceResolver.AvatarPreviewIconProperty.Value.texture.EncodeToJPG(),
                        string.Format("Test{0}.png", RuntimeData.user.info.userId)))
                {
                    SaveData(RuntimeData.user.info.iconUrl).Forget();
                    remoteResourceResolver.ApplyPreviewImage();
                }

                PlayerPrefs.SetInt("UpImageRegister", 0);
                LoadToTop(username, password);
            }
            else
            {
                Debug.Log("HHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHH " + (RuntimeData.user.info.iconUrl != ""));

                PlayerPrefs.SetString("AvaIconPath", RuntimeData.user.info.iconUrl);
                // The icon is this rider's, not the one saved by the previous sign-in (LoadToTop saves it again).
                PlayerPrefs.SetInt("ICON_INDEX", RuntimeData.user.info.iconId);
                await remoteResourceResolver.LoadAvatarIcon();

                loading.SetActive(false);

                LoadToTop(username, password);
            }
        }
        else
        {
            // Forgets the remembered ID and password, so a later AutoLogin stops at the
            // missing-value popup.
            PlayerPrefs.SetString("USER_ID", "");
            PlayerPrefs.SetString("USER_PASSWORD", "");

            // When CreatePopup returns null, a popup already in the scene is reused and its
            // message is replaced.
            var popup = UIPopupManager.CreatePopup<UIPopupBase>(loginResponse.Item2 ?? "", () =>
            {
                Debug.Log("Click button Yes");
            });

            if (popup == null)
            {
                popup = FindObjectOfType<UIPopupBase>();
                popup.SetMessage(loginResponse.Item2);
            }

            popup.SetTitle(StringManager.TITLE_LOGIN_FAIL);

            loading.SetActive(false);
        }
    }

    /// <summary>
    /// Sends the current profile unchanged except for IconURL. On success the same url, which may
    /// be null, is stored under AvaIconPath.
    /// </summary>
    public async UniTask SaveData(string url = null)
    {
        var user = RuntimeData.user.info;

        if (await Networking.Api.User.PutUserInfo(new PutUserInfoRequest.PutObject()
        {
            Nickname = user.nickname,
            Birthday = user.birthDay,
            Weight = user.weight,
            Height = user.height,
            Introduction = user.introduction,
            Gender = user.gender,
            NationalityId = user.nationalityId,
            Title = user.title,
            IconId = user.iconId,
            IconURL = url,
        }))
        {
            PlayerPrefs.SetString("AvaIconPath", url);
            Debug.Log("Success to save data!");
        }
        else
        {
            Debug.Log("False to save data!");
        }
    }

    /// <summary>
    /// Downloads the user's icon into persistentDataPath and then opens TopScene. Only a successful
    /// request leads on to LoadToTop.
    /// </summary>
    IEnumerator DownloadImage(string usName, string pass)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(RuntimeData.user.info.iconUrl);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            var texture = ((DownloadHandlerTexture)request.downloadHandler).texture;
            string path = Application.persistentDataPath;

            Debug.Log("Save " + path);

            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The file name is fixed, and the old file is deleted first, so each download
                // replaces the last one.
                path = Path.Combine(Application.persistentDataPath, "AvatarIcon.jpg");

                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                File.WriteAllBytes(path, texture.EncodeToJPG());
                PlayerPrefs.SetString("AvaIconPath", path);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

            yield return new WaitForEndOfFrame();

            LoadToTop(usName, pass);
        }
    }

    /// <summary>
    /// The writes after LoadScene still run because the scene changes on a later frame. The
    /// password is kept only when remember-me is on, and REMEMBER_ME stores the toggle that Awake
    /// reads on the next launch.
    /// </summary>
    private void LoadToTop(string username, string password)
    {
        SceneManager.LoadScene("TopScene");
        PlayerPrefs.SetInt("AutoLogin", 0);
        PlayerPrefs.SetInt("ICON_INDEX", RuntimeData.user.info.iconId);
        PlayerPrefs.SetString("NICKNAME", RuntimeData.user.info.nickname);
        PlayerPrefs.SetString("USER_ID", username);
        PlayerPrefs.SetString("USER_PASSWORD", toggleRememberMe.isOn ? password : "");
        PlayerPrefs.SetInt("REMEMBER_ME", toggleRememberMe.isOn ? 1 : 0);
    }

    void OnRegisterClick()
    {
        SceneManager.LoadScene("Register");
    }

    public void OnPasswordInputClick()
    {
        // A missing key counts as 1 here too, matching Awake.
        if (PlayerPrefs.GetInt("REMEMBER_ME", 1) == 1 ? true : false)
            inputPassword.text = PlayerPrefs.GetString("USER_PASSWORD", "");
    }

    public void ToggleShowPassword()
    {
        if (inputPassword.contentType == InputField.ContentType.Password)
        {
            inputPassword.contentType = InputField.ContentType.Standard;
            imageHide.SetActive(false);
            imageShow.SetActive(true);
        }
        else
        {
            inputPassword.contentType = InputField.ContentType.Password;
            imageHide.SetActive(true);
            imageShow.SetActive(false);
        }

        // Makes the text redraw at once with the new content type.
        inputPassword.ForceLabelUpdate();
    }

    async UniTask ClearWebData()
    {
        // The standalone browser process is ended before all web data is cleared.
        await StandaloneWebView.TerminateBrowserProcess();

        Web.ClearAllData();
    }

    private void OnApplicationQuit()
    {
    }
}
