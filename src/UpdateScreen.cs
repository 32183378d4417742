/*
 * Shows an update prompt. For an application update it sends the user to the platform's store
 * page. For an asset update it asks to confirm the download size, then fetches a category bundle
 * and every listed bundle that is found neither in streaming assets nor in the local Assets
 * folder, with progress weighted by bytes. Cancel quits the application. The callback given to
 * Show runs only when IsValidAsset finds the category bundle and no bundle left to fetch;
 * otherwise the prompt comes back with the remaining size recomputed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DG.Tweening;
using WELVOVEX;
using static Networking.Api;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class UpdateScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject container;
    [SerializeField]
    private GameObject downloadPanel;
    [SerializeField]
    private Slider progressSlider;
    [SerializeField]
    private Text txtTitle;
    [SerializeField]
    private Text txtContent;
    [SerializeField]
    private Text txtProgress;
    [SerializeField]
    private Button btnCancel;
    [SerializeField]
    private Button btnUpdate;

    /// <summary>
    /// Runs once all assets are in place; each Show replaces it.
    /// </summary>
    private Action m_onCompleteUpdate;

    /// <summary>
    /// Created on the first bundle download and reused by the later ones.
    /// </summary>
    private CancellationTokenSource m_cancellationTokenSource;

    /// <summary>
    /// Read once from the streaming-assets config, when the class is first used.
    /// </summary>
    private static readonly string ASSET_URL = Networking.ApiStreamingAssetsConfig.Get("assetUrl");
    private static readonly string WIN_STORE_URL = Networking.ApiStreamingAssetsConfig.Get("winUpdateUrl");
    private static readonly string MAC_STORE_URL = Networking.ApiStreamingAssetsConfig.Get("macUpdateUrl");
    private const string ANDROID_STORE_URL = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID";
    private const string IOS_STORE_URL = "https://itunes.apple.com/app/idYOUR_IOS_APP_ID";

    /// <summary>
    /// The staging Windows and Mac addresses are read from the same config keys as the production
    /// ones.
    /// </summary>
    private static readonly string STG_WIN_STORE_URL = Networking.ApiStreamingAssetsConfig.Get("winUpdateUrl");
    private static readonly string STG_MAC_STORE_URL = Networking.ApiStreamingAssetsConfig.Get("macUpdateUrl");
    private const string STG_ANDROID_STORE_URL = "https://play.google.com/store/apps/details?id=YOUR_STAGING_ANDROID_APP_ID";
    private const string STG_IOS_STORE_URL = "https://itunes.apple.com/app/idYOUR_STAGING_IOS_APP_ID";

    /// <summary>
    /// In bytes: the total still to fetch and the size of bundles already finished, which together
    /// drive the progress bar.
    /// </summary>
    private double     m_totalDownloadSize  = 0;
    private double     m_currentSizeDownloaded = 0;

    private void Start()
    {
        downloadPanel.SetActive(false);
    }

    public void Show(AppVersionInfo appVersionInfo, Action onCompleteUpdate = null)
    {
        m_totalDownloadSize = 0;
        m_currentSizeDownloaded = 0;
        container.SetActive(true);
        this.m_onCompleteUpdate = onCompleteUpdate;
        txtTitle.text = appVersionInfo.title;
        this.btnCancel.gameObject.SetActive(true);
        // Cancel quits the application instead of skipping the update.
        this.btnCancel.onClick.AddListener(() =>
        {
            Application.Quit();
        });
        switch (appVersionInfo.mode)
        {
            // A newer application release than this build: like Force, Update opens the store for it.
            case UpdateMode.Version:
            case UpdateMode.Force:
                txtContent.text = appVersionInfo.content;
                this.btnUpdate.onClick.AddListener(() =>
                {  
                    switch (RuntimeData.RuntimePlatform)
                    {
                        case Platforms.Win:
                            // The desktop addresses are format strings that take the application
                            // version as {0}. The production address is picked when the API domain
                            // contains "prd".
                            Application.OpenURL(string.Format(Networking.Api.Config.Domain.Contains("prd") ? WIN_STORE_URL : STG_WIN_STORE_URL, appVersionInfo.applicationVersion));
                            break;
                        case Platforms.Mac:
                            Application.OpenURL(string.Format(Networking.Api.Config.Domain.Contains("prd") ? MAC_STORE_URL : STG_MAC_STORE_URL, appVersionInfo.applicationVersion));
                            break;
                        case Platforms.Android:
                            // The mobile store pages take no version.
                            Application.OpenURL(Networking.Api.Config.Domain.Contains("prd") ? ANDROID_STORE_URL : STG_ANDROID_STORE_URL);
                            break;
                        case Platforms.iOS:
                            Application.OpenURL(Networking.Api.Config.Domain.Contains("prd") ? IOS_STORE_URL : STG_IOS_STORE_URL);
                            break;
                    }
                });
                break;
            // An asset-only update confirms the download size before anything is fetched.
            case UpdateMode.Assset:
                txtContent.text = appVersionInfo.content;
                btnUpdate.onClick.AddListener(() =>
                {
                    OpenDownloadPopup(appVersionInfo);
                });
                break;
        }
    }

    private void OpenDownloadPopup(AppVersionInfo appVersionInfo)
    {
        // Sums the sizes of all bundles that IsNeedDownload still reports as missing.
        m_totalDownloadSize = RuntimeData.appVersion.AssetBundleInfos.Where(x => IsNeedDownload(x)).Sum(x => x.size);
        this.txtTitle.text = "アップデート";
        this.txtContent.text = "更新データ（" + ConvertSizeToString(m_totalDownloadSize) + "）をダウンロードします。よろしいですか？";
        // The earlier handler would reopen this popup, so it is removed before the download
        // handler is added.
        btnUpdate.onClick.RemoveAllListeners();
        btnUpdate.onClick.AddListener(() =>
        {  
            container.SetActive(false);
            downloadPanel.SetActive(true);
            DownloadAsset().Forget();
        });
    }

    private async UniTask DownloadAsset()
    {
        SetProgress(0);
        // The category bundle is fetched first and adds nothing to the progress bar.
        await this.DownloadCategory();
        // Bundles are fetched one at a time. A failed bundle is logged and skipped, and
        // IsValidAsset catches it afterwards.
        foreach (AssetBundleInfo assetBundleInfo in RuntimeData.appVersion.AssetBundleInfos.Where(x => IsNeedDownload(x)))
        {
            if (m_cancellationTokenSource == null)
            {
                m_cancellationTokenSource = new CancellationTokenSource();
            }
            await DownloadFileAsync(assetBundleInfo, m_cancellationTokenSource.Token);
        }
        if (!IsValidAsset())
        {
            Debug.LogError("Asset update did not complete.");
            // Reset so that a retry starts the bar from zero against the new remaining size.
            m_currentSizeDownloaded = 0;
            m_totalDownloadSize = RuntimeData.appVersion.AssetBundleInfos.Where(x => IsNeedDownload(x)).Sum(x => x.size);
            downloadPanel.SetActive(false);
            container.SetActive(true);
            return;
        }
        SetProgress(1);
        // Holds the full bar on screen briefly before the panel closes.
        await UniTask.Delay(TimeSpan.FromSeconds(0.5));
        downloadPanel.SetActive(false);
        m_onCompleteUpdate?.Invoke();
    }

    private string ConvertSizeToString(double size)
    {
        // Uses decimal units. For example, 2,500,000 bytes becomes 2500 here, goes to the MB
        // branch and gives "2.5MB"; 800 bytes gives "0.8KB".
        size /= 1000;
        if (size < 1000)
        {
            return size.ToString("0.0") + "KB";
        }
        else if (size < 1000 * 1000)
        {
            size /= 1000;
            return size.ToString("0.0") + "MB";
        }
        else
        {
            size /= (1000 * 1000);
            return size.ToString("0.0") + "GB";
        }
    }

    public bool IsValidAsset()
    {
        // Valid only when the category bundle exists in the local Assets folder and no listed
        // bundle still needs downloading.
        if (!File.Exists(Path.Combine(Application.persistentDataPath, "Assets", RuntimeData.appVersion.assetHash, RuntimeData.appVersion.assetVersion + ".bundle")))
            return false;

        if (RuntimeData.appVersion.AssetBundleInfos.Where(x => IsNeedDownload(x)).Count() > 0)
            return false;
        return true;
    }

    private async UniTask DownloadFileAsync(AssetBundleInfo assetBundleInfo, CancellationToken ct = default)
    {
        string url = $"{ASSET_URL}/AssetBundle/{GetTargetPath()}/{assetBundleInfo.path}";
        string assetsRoot = Path.Combine(Application.persistentDataPath, "Assets");
        string path = Path.Combine(assetsRoot, assetBundleInfo.path);
        // Rejects bundle paths that would land outside the Assets folder, such as a rooted path,
        // which Path.Combine returns as is, or one with ".." segments.
        if (!IsInsideFolder(assetsRoot, path))
        {
            Debug.LogError("Asset bundle path is outside the asset folder: " + assetBundleInfo.path);
            return;
        }

        try
        {
            bool isValid = await FileUtils.DownloadAndSaveFile(path, url, null, new Progress<float>((float v) =>
            {
                // v is the fraction of this file done, so halfway through a 4 MB bundle reports 2
                // MB on top of the bytes already finished.
                UpdateProcess(v * assetBundleInfo.size);
            }), ct);
            if (!isValid)
            {
                // Deleting the bad file makes IsNeedDownload report the bundle as missing again.
                File.Delete(path);
                return;
            }

            // Counted only after success, so the next file's progress starts from the completed
            // bytes.
            m_currentSizeDownloaded += assetBundleInfo.size;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            File.Delete(path);
        }
    }

    /// <summary>
    /// Fetches the single bundle named by assetHash and assetVersion, stored under the Assets
    /// folder in a folder named after the hash. It is skipped when already on disk, and its
    /// progress is not shown.
    /// </summary>
    public async UniTask DownloadCategory(CancellationToken ct = default)
    {
        string   url  = $"{ASSET_URL}/AssetBundle/{GetTargetPath()}/{RuntimeData.appVersion.assetHash}/{RuntimeData.appVersion.assetVersion}.bundle";
        string assetsRoot = Path.Combine(Application.persistentDataPath, "Assets");
        string path = Path.Combine(assetsRoot, RuntimeData.appVersion.assetHash, RuntimeData.appVersion.assetVersion+ ".bundle");
        if (!IsInsideFolder(assetsRoot, path))
        {
            Debug.LogError("Asset bundle path is outside the asset folder: " + path);
            return;
        }

        try
        {
            if(File.Exists(path)) return;
            bool isValid = await FileUtils.DownloadAndSaveFile(path, url, null, new Progress<float>((float v) =>
            {
     
            }), ct);
            if (!isValid)
            {
                File.Delete(path);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            File.Delete(path);
        }
    }

    private void UpdateProcess(float value)
    {
        // For example, 2 MB of the current file plus 6 MB finished, over a 10 MB total, gives 0.8
        // and shows 80%.
        this.progressSlider.value = (float) ((value + m_currentSizeDownloaded) / m_totalDownloadSize);
        this.txtProgress.text     = string.Format("{0}%", Mathf.FloorToInt(this.progressSlider.value * 100));
    }

    private void SetProgress(float value)
    {
        this.progressSlider.value = value;
        this.txtProgress.text     = string.Format("{0}%", Mathf.FloorToInt(value * 100));
    }

    private static bool IsInsideFolder(string baseFolder, string path)
    {
        // The trailing separator keeps a sibling such as "Assets2" from passing as inside "Assets"
        // through a plain prefix match.
        string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        // The ordinal comparison is case-sensitive.
        return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
    }

    private string GetTargetPath()
    {
        // Any platform not listed here, Windows included, uses the StandaloneWindows64 folder.
        switch (RuntimeData.RuntimePlatform)
        {
            case Platforms.Mac:
                return "StandaloneOSX";
            case Platforms.Android:
                return "Android";
            case Platforms.iOS:
                return "iOS";
        }
        return "StandaloneWindows64";       
      
    }

    private bool IsNeedDownload(AssetBundleInfo assetBundleInfo)
    {
        // A bundle shipped in streaming assets is never downloaded. Otherwise it counts as needed
        // until a file exists at the same relative path under the persistent Assets folder; only
        // the file's presence is checked, not its size or content.
        string streamPath = Path.Combine(Application.streamingAssetsPath, assetBundleInfo.path);
        if (File.Exists(streamPath))
            return false;

        string tempPath = Path.Combine(Application.persistentDataPath, "Assets", assetBundleInfo.path);
        if (!File.Exists(tempPath))
            return true;
        return false;
    }
}
