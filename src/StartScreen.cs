/*
 * Runs the title and login screen. Start either handles a pending 401 by opening the login panel
 * at once, or applies the saved resolution, binds the title background and avatar icon, and waits
 * for config, the Addressables setup with its version check, and remote resources. UpdateVersion
 * compares server version info with the built asset version and hash. It then shows the update
 * panel, updates the remote catalog, or just loads config, and each branch that proceeds ends in
 * Init, either directly or from the update panel callback. Init picks the login panel from
 * PlayerPrefs and wires the buttons.
 */
using System.Collections;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AddressableUtils.Preset;
using jp.co.galvivio.Application.RoomManagement;
using Galvivio.BigData;
using static Networking.Api;
using UniRx.Async;
using Zenject;

public class StartScreen : MonoBehaviour
{
	[SerializeField]
	GameObject rememberMePanel;
	[SerializeField]
	GameObject notRememberMePanel;
	[SerializeField]
	GameObject loginPanel;
	[SerializeField]
	GameObject loading;
	[SerializeField]
	GameObject titleBGLoading;
	[SerializeField]
	UpdateScreen updatePanel;

	[SerializeField]
	Button btnLogin;
	[SerializeField]
	Button btnStart;
	[SerializeField]
	Button btnChangeAccount;

	[SerializeField]
	Text txtNickName;
	[SerializeField]
	Text txtapplicationVersion;

	[SerializeField]
	Image imgIcon;

    [Inject]
    readonly ConfigDataManager configDataManager;
	[SerializeField]
	private Image titleBG;

	[Inject]
	readonly RemoteResourceResolver remoteResourceResolver;

	[Inject]
	private readonly ErrorResolver _errorResolver;

	async void Start()
	{
	    // The code is reset so this runs once. Init is called before Invoke so the change-account
	    // listener exists; on a first launch Init returns before wiring, but it has already shown
	    // the login panel.
	    if (_errorResolver.CurrentErrorCode == 401)
	    {
	        _errorResolver.CurrentErrorCode = 0;
	        Init();
	        btnChangeAccount.onClick.Invoke();
	        loading.SetActive(false);
	        return;
	    }
		if (RuntimeData.RuntimePlatform != Platforms.iOS && RuntimeData.RuntimePlatform != Platforms.iOS)
		{
			var isFullScreen = PlayerPrefs.GetInt("FULLSCREEN", 1) == 1;
			// 0 gives 1080 lines, 1 gives 720 and 2 gives 576; any other value leaves the
			// resolution as it is. CalcScreenWidth keeps the current aspect ratio.
			switch (PlayerPrefs.GetInt("VIDEO_RESOLUTION", 0))
			{
				case 0:
					Debug.Log($"isFullScreen: {isFullScreen} - {CalcScreenWidth(1080)}p");
					Screen.SetResolution(CalcScreenWidth(1080), 1080, isFullScreen);
					break;
				case 1:
					Debug.Log($"isFullScreen: {isFullScreen} - {CalcScreenWidth(720)}p");
					Screen.SetResolution(CalcScreenWidth(720), 720, isFullScreen);
					break;
				case 2:
					Debug.Log($"isFullScreen: {isFullScreen} - {CalcScreenWidth(576)}p");
					Screen.SetResolution(CalcScreenWidth(576), 576, isFullScreen);
					break;
			}
		}

		titleBGLoading.SetActive(true);
		remoteResourceResolver.TitleBackgroundProperty.Subscribe(bg =>
		{
			if (bg != null && titleBG != null)
			{
				titleBG.sprite = bg;
			}

		}, false);
		remoteResourceResolver.AvatarIconProperty.Subscribe(avatarIcon =>
		{
			if (avatarIcon != null && imgIcon != null)
			{
				imgIcon.sprite = avatarIcon;
			}

		}, true);

		// These run concurrently. InitializeAddressableAsync also runs UpdateVersion, so Init can
		// run before this await ends.
		await UniTask.WhenAll(AppConfig.Load(), InitializeAddressableAsync(), remoteResourceResolver.Load(),
			remoteResourceResolver.LoadAvatarIcon());

		// The background loading indicator stays up until the title image is flagged loaded.
		await UniTask.WaitUntil(() => remoteResourceResolver.IsTitleBGLoaded);

		titleBGLoading.SetActive(false);
	}

	public GameObject ReturnLoginPanel()
	{
		return loginPanel;
	}

	void Init()
	{
		// REMEMBER_ME defaults to on; an empty USER_ID means no saved account.
		bool rememberMe = PlayerPrefs.GetInt("REMEMBER_ME", 1) == 1;
		bool hasID = !PlayerPrefs.GetString("USER_ID", "").Equals("");
		var countAppStart = PlayerPrefs.GetInt("COUNT_START_APP", 0);

		AssetModels.Instance.LoadAsset(
			configDataManager.masterCharacterContainer.DataList,
			configDataManager.masterUserIconContainer.DataList);

		// First launch shows the login panel, raises the counter to 1 and returns before any
		// button listener is added.
		if (countAppStart == 0)
		{
			loginPanel.SetActive(true);
			rememberMePanel.SetActive(false);
			notRememberMePanel.SetActive(false);

			PlayerPrefs.SetInt("COUNT_START_APP", ++countAppStart);
			return;
		}
		else if (rememberMe & hasID)
		{
			// A saved account shows the remember-me panel with the stored nickname.
			rememberMePanel.SetActive(true);
			notRememberMePanel.SetActive(false);
			txtNickName.text = PlayerPrefs.GetString("NICKNAME", "");
		}
		else
		{
			notRememberMePanel.SetActive(true);
			rememberMePanel.SetActive(false);
		}

		btnLogin.onClick.AddListener(() =>
		{
			loginPanel.SetActive(true);
			notRememberMePanel.SetActive(false);
		});

		btnStart.onClick.AddListener(AutoLogin);

		btnChangeAccount.onClick.AddListener(() =>
		{
			loginPanel.SetActive(true);
			rememberMePanel.SetActive(false);
		});
	}

	/// <summary>
	/// Check assethash to allow to enter game.
	/// </summary>
	/// <returns></returns>
	async UniTask UpdateVersion()
	{
			await AppVersion.GetAppVersionInfoLatest();

			// Without server version info, every check is skipped and startup goes straight to
			// config and Init.
			if (RuntimeData.appVersion == null)
			{
				await configDataManager.Load();
				Init();
				return;
			}

			// When the server's asset version differs, it asks about this build's version. If the
			// server knows it, the Version-mode panel is shown with no callback and startup stops
			// here; otherwise the build's version and hash are adopted, so the hash check below
			// matches.
			if (RuntimeData.appVersion.assetVersion != AddressableManager.BuildInfo.AssetVerson)
			{
				var obj = await AppVersion.GetAppVersionInfo(AddressableManager.BuildInfo.AssetVerson);

				if (obj != null)
				{
					RuntimeData.appVersion.mode = WELVOVEX.UpdateMode.Version;
					updatePanel.Show(RuntimeData.appVersion, null);

					return;
				}
				else
				{
					RuntimeData.appVersion.assetVersion = AddressableManager.BuildInfo.AssetVerson;
					RuntimeData.appVersion.assetHash = AddressableManager.BuildInfo.AssetHash;
				}
			}

			// A matching hash needs no download; only the stored version string and the version
			// text are refreshed when they changed.
			if (RuntimeData.appVersion.assetHash == AddressableManager.BuildInfo.AssetHash)
			{
				await configDataManager.Load();
				//Update version
				if (PlayerPrefs.GetString("version") !=
				    RuntimeData.appVersion.applicationVersion)
				{
					PlayerPrefs.SetString("version",
						RuntimeData.appVersion.applicationVersion);
					FindObjectOfType<ShowVersionText>().UpdateVersion();
				}
			    
				Init();
				Debug.Log("Assethash: " + RuntimeData.appVersion.assetHash);
			}
			else if (PlayerPrefs.GetString(RuntimeData.appVersion.assetVersion, AddressableManager.BuildInfo.AssetHash) != RuntimeData.appVersion.assetHash)
				//check if download this addressableHash already
			{
				// PlayerPrefs keyed by asset version holds the hash last downloaded, defaulting to
				// the build's hash. If it differs from the server hash, the panel's callback
				// records the new hash first, then updates the catalog, loads config and hides the
				// panel.
				updatePanel.Show(RuntimeData.appVersion, async () =>
				{

					PlayerPrefs.SetString(RuntimeData.appVersion.assetVersion, RuntimeData.appVersion.assetHash);
					PlayerPrefs.SetString("version",
						RuntimeData.appVersion.applicationVersion);
					FindObjectOfType<ShowVersionText>().UpdateVersion();
					
					await AddressableManager.UpdateRemoteCatalogAsync(RuntimeData.appVersion.assetHash);
					await configDataManager.Load();
					updatePanel.gameObject.SetActive(false);
					Init();
					Debug.Log("Assethash: " + RuntimeData.appVersion.assetHash);
				});
			}
			else if (!updatePanel.IsValidAsset())
			{
				// Same update path, but the hash is not recorded again.
				updatePanel.Show(RuntimeData.appVersion, async () =>
				{
					await AddressableManager.UpdateRemoteCatalogAsync(RuntimeData.appVersion.assetHash);
					await configDataManager.Load();
					updatePanel.gameObject.SetActive(false);
					PlayerPrefs.SetString("version",
						RuntimeData.appVersion.applicationVersion);
					FindObjectOfType<ShowVersionText>().UpdateVersion();
					Init();
					Debug.Log("Assethash: " + RuntimeData.appVersion.assetHash);
				});
			}
			else if (PlayerPrefs.GetString(RuntimeData.appVersion.assetVersion) != AddressableManager.BuildInfo.AssetHash)
				//not equal the addressable hash
			{
				// The stored hash differs from the build's, so the catalog is updated without
				// showing the panel.
				await AddressableManager.UpdateRemoteCatalogAsync(RuntimeData.appVersion.assetHash);
				await configDataManager.Load();
				Init();
				Debug.Log("Assethash: " + RuntimeData.appVersion.assetHash);
			}
			else
			{
				await configDataManager.Load();
				Init();
				Debug.Log("Assethash: " + RuntimeData.appVersion.assetHash);
			}
	}

	void AutoLogin()
	{
		loading.SetActive(true);
		// The world room connection starts before the LoginScreen auto-login on the same object.
		RoomManager.QuickConnect("WORLDROOM", null, Room.WORLD_ROOM);
		GetComponent<LoginScreen>().AutoLogin();
	}

	// ダウンロードしたファイルを画像に入れる
	IEnumerator LoadImageURL(string URL)
	{
		// The argument is read as a local file path. The 8x8 texture is replaced by LoadImage's
		// size, and the sprite pivot is centered.
		byte[] bytes = System.IO.File.ReadAllBytes(URL);        // ダウンロードした画像データを読み込む
		Texture2D texture = new Texture2D(8, 8);                // Textureクラスにセット
		texture.LoadImage(bytes);
		imgIcon.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		// 画面に表示
		yield return null;
	}

	private async UniTask InitializeAddressableAsync()
	{
		await AddressableManager.InitializeAsync();
		await UpdateVersion();
	}

	internal static int CalcScreenWidth(int height)
	{
		// Multiplying before dividing keeps the integer math precise: on a 1920x1080 screen, 720
		// gives 720*1920/1080 = 1280.
		return height * Screen.width / Screen.height;
	}
}
