using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// File helpers: writes text files (creating their folders), downloads a URL into a file, and keeps
/// small key/value settings in a file of its own under persistentDataPath (like PlayerPrefs).
/// </summary>
public static class FileUtils
{
    private const string PREFS_FILE = "file_prefs.json";

    private static Dictionary<string, string> prefs;
    private static string prefsPath;

    public static void WriteFileByPath(string filePathAndName, string text)
    {
        CreateFolderFor(filePathAndName);
        File.WriteAllText(filePathAndName, text);
    }

    /// <summary>
    /// Downloads url into filePath, whose folder is made first. Returns false when the request fails;
    /// a cancelled token throws OperationCanceledException and leaves no file behind.
    /// </summary>
    public static async UniTask<bool> DownloadAndSaveFile(string filePath, string url, Action<bool> onComplete = null,
        IProgress<float> progress = null, CancellationToken ct = default)
    {
        bool result = false;
        CreateFolderFor(filePath);
        using (var request = UnityWebRequest.Get(url))
        {
            var operation = request.SendWebRequest();
            while (!operation.isDone)
            {
                if (ct.IsCancellationRequested)
                {
                    request.Abort();
                    ct.ThrowIfCancellationRequested();
                }
                progress?.Report(operation.progress);
                await UniTask.Yield();
            }
            ct.ThrowIfCancellationRequested();

            if (request.result == UnityWebRequest.Result.Success && request.downloadHandler.data != null)
            {
                File.WriteAllBytes(filePath, request.downloadHandler.data);
                progress?.Report(1f);
                result = true;
            }
            else
            {
                Debug.LogError("Download failed: " + url + " - " + request.error);
            }
        }
        onComplete?.Invoke(result);
        return result;
    }

    /// <summary>
    /// Same download for the download screen: a relative path is placed under persistentDataPath,
    /// and the download stops once the view object is destroyed.
    /// </summary>
    public static async UniTask<bool> DownloadAndSaveFileMediator(string filePath, string url, GameObject view,
        IProgress<float> progress, CancellationToken ct)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, filePath);
        var viewProgress = new Progress<float>(v =>
        {
            if (view != null) progress?.Report(v);
        });
        using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
        {
            var download = DownloadAndSaveFile(fullPath, url, null, viewProgress, cts.Token).Preserve();
            while (download.Status == UniTaskStatus.Pending)
            {
                if (view == null) cts.Cancel();
                await UniTask.Yield();
            }
            return await download;
        }
    }

    public static bool HasKey(string key) => Prefs.ContainsKey(key);

    public static int GetInt(string key, int defaultValue = 0) =>
        Prefs.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;

    public static void SetInt(string key, int value) => SetValue(key, value.ToString());

    public static bool GetBool(string key, bool defaultValue = false) =>
        Prefs.TryGetValue(key, out var v) && bool.TryParse(v, out var b) ? b : defaultValue;

    public static void SetBool(string key, bool value) => SetValue(key, value.ToString());

    public static string GetString(string key, string defaultValue = "") =>
        Prefs.TryGetValue(key, out var v) ? v : defaultValue;

    public static void SetString(string key, string value) => SetValue(key, value);

    public static void Save()
    {
        CreateFolderFor(PrefsPath);
        File.WriteAllText(PrefsPath, JsonConvert.SerializeObject(Prefs));
    }

    private static void SetValue(string key, string value)
    {
        Prefs[key] = value;
        Save();
    }

    private static string PrefsPath => Path.Combine(Application.persistentDataPath, PREFS_FILE);

    // Reloaded whenever persistentDataPath moves, so each data folder keeps its own values.
    private static Dictionary<string, string> Prefs
    {
        get
        {
            if (prefs == null || prefsPath != PrefsPath)
            {
                prefsPath = PrefsPath;
                prefs = File.Exists(prefsPath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(prefsPath)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
            }
            return prefs;
        }
    }

    private static void CreateFolderFor(string filePath)
    {
        string folder = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
    }
}
