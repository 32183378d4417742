using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Vimeo;

/// <summary>
/// Loads the archive video list into RuntimeData (videos and their thumbnails, index-aligned) and
/// plays a chosen video through the manager. The list is the account's published videos; it ships
/// as StreamingAssets/vimeo_archive.json, whose thumbnails are paths on the game server (this machine).
/// </summary>
public class VimeoVideoController : MonoBehaviour
{
    private const string ARCHIVE_FILE = "vimeo_archive.json";

    public VimeoManager manager;

    private class ArchiveVideo : VimeoVideo
    {
        public string thumbnail;
    }

    public void GetVideos()
    {
        StartCoroutine(LoadArchive());
    }

    // The list arrives on a later frame, as the Vimeo API's answer would; OnGotData tells it.
    private IEnumerator LoadArchive()
    {
        yield return null;
        string path = Path.Combine(Application.streamingAssetsPath, ARCHIVE_FILE);
        var videos = File.Exists(path)
            ? JsonConvert.DeserializeObject<List<ArchiveVideo>>(File.ReadAllText(path)) ?? new List<ArchiveVideo>()
            : new List<ArchiveVideo>();
        RuntimeData.ArchiveVideos = videos.ConvertAll<VimeoVideo>(x => x);
        RuntimeData.ArchiveThumbnail = videos.ConvertAll(x => string.IsNullOrEmpty(x.thumbnail) ? "" : Networking.ApiStreamingAssetsConfig.Get("domain") + x.thumbnail);
        manager.OnGotData?.Invoke();
    }

    public void LoadVideo(string url)
    {
        manager.LoadVideo(url);
    }
}
