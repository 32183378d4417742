/*
 * Caches sprites made from images downloaded by URL, with a status kept for each URL so that
 * repeated requests for one URL share a single download. LoadImage either answers from the cache,
 * waits by polling on a download already in progress, or starts a UnityWebRequest coroutine.
 * DownloadImage can crop or resize the result, record temporary URLs, store the sprite and mark
 * the URL Succeeded. Clean, CleanTemp and CleanAll destroy sprites and drop their entries. Each
 * callback runs only when ValidateTargetOfCallback accepts it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using ImageAndVideoPicker;

public class DownloadImageManager : SingletonMonoBehaviour<DownloadImageManager>
{
    private Dictionary<string, Sprite> imageTextures = new Dictionary<string, Sprite>();
    private Dictionary<string, DownloadStatus> imageDownloadStatus = new Dictionary<string, DownloadStatus>();

    /// <summary>
    /// Lists the URLs that were loaded with CacheType.Temp, so CleanTemp can remove them all at
    /// once.
    /// </summary>
    private List<string> imageTemp = new List<string>();

    public void LoadImage(string url,
    DownloadImageCallback.DownloadComplete callback, params object[] parameters)
    {
        if (imageTextures.ContainsKey(url) && imageTextures[url] != null)
        {
            if (DownloadImageCallback.ValidateTargetOfCallback(callback))
                callback(imageTextures[url], parameters);
            return;
        }
        // A second request for a URL that is still downloading waits for that download rather than
        // sending another request.
        if (imageDownloadStatus.ContainsKey(url) && imageDownloadStatus[url] == DownloadStatus.Downloading)
        {
            StartCoroutine(WaitForDownloadImage(url, callback, parameters));
            return;
        }

        try
        {
            // The status is set before the coroutine starts, so requests for the same URL that
            // arrive in the meantime take the waiting branch.
            imageDownloadStatus[url] = DownloadStatus.Downloading;
            UnityWebRequest loader = UnityWebRequestTexture.GetTexture(url);
            StartCoroutine(DownloadImage(url, loader, callback, parameters));
        }
        catch (System.Exception e)
        {
            Debug.LogError("@@@@@ Load image: " + e.Message);
        }
    }

    IEnumerator WaitForDownloadImage(string url,
    DownloadImageCallback.DownloadComplete callback, params object[] parameters)
    {
        // Polls every 0.1 s. A waiter is called back only on success; after a failure, or after
        // Clean removes the entry, it ends without calling back.
        while (imageDownloadStatus.ContainsKey(url) && imageDownloadStatus[url] == DownloadStatus.Downloading)
            yield return new WaitForSeconds(0.1f);
        if (imageDownloadStatus.ContainsKey(url) && imageDownloadStatus[url] == DownloadStatus.Succeeded &&
        imageTextures.ContainsKey(url) && imageTextures[url] != null)
        {
            if (DownloadImageCallback.ValidateTargetOfCallback(callback))
                callback(imageTextures[url], parameters);
        }
    }

    IEnumerator DownloadImage(string url, UnityWebRequest request,
    DownloadImageCallback.DownloadComplete callback,
    params object[] parameters)
    {
        yield return request.SendWebRequest();
        // Clean or CleanAll removed the status while the request was in flight, so the result is
        // discarded and no callback runs.
        if (!imageDownloadStatus.ContainsKey(url)) //if canceled
            yield break;
        if (request.error != null)
        {
            imageDownloadStatus[url] = DownloadStatus.Failed;
            if (DownloadImageCallback.ValidateTargetOfCallback(callback))
                callback(null, parameters);
            yield break;
        }
        Texture2D tex = ((DownloadHandlerTexture)request.downloadHandler).texture;
        request.Dispose();
        if (tex == null)
        {
            // Resetting the status to Notyet lets a later LoadImage try the download again.
            imageDownloadStatus[url] = DownloadStatus.Notyet;
            Destroy(tex);
            if (DownloadImageCallback.ValidateTargetOfCallback(callback))
                callback(null, parameters);
            yield break;
        }

        // CROP (which every caller passes) and Resize read width and height as boxed ints at parameters[1] and [2].
        // For example: LoadImage(url, cb, ImageAction.CROP, 256, 256, CacheType.Temp).
        foreach (object o in parameters)
        {
            if (o is ImageAction)
            {
                ImageAction action = (ImageAction)o;
                if (action == ImageAction.CROP || action == ImageAction.Resize)
                {
                    // This replaces tex with a new texture of exactly the requested width and
                    // height.
                    tex = TextureTools.ResampleAndCrop(tex, (int)parameters[1], (int)parameters[2]);
                }
            }
            else if (o is CacheType)
            {
                CacheType cachetype = (CacheType)o;
                if (cachetype == CacheType.Temp)
                {
                    imageTemp.Add(url);
                }
            }
        }

        Debug.Log("Download Image: " + url);
        Sprite spr = SpriteFromTexture2D(tex);
        // The sprite overwrites any earlier entry for this URL, so IsCached and LoadImage serve it
        // from now on.
        imageTextures[url] = spr;
        imageDownloadStatus[url] = DownloadStatus.Succeeded;

        if (DownloadImageCallback.ValidateTargetOfCallback(callback))
            callback(spr, parameters);
    }

    Sprite SpriteFromTexture2D(Texture2D texture)
    {
        // The pivot is centred and the sprite uses 100 pixels per unit.
        return Sprite.Create(texture,
        new Rect(0, 0, texture.width, texture.height),
        new Vector2(0.5f, 0.5f), 100.0f);
    }

    public void CleanAll()
    {
        foreach (KeyValuePair<string, Sprite> tex_url in imageTextures)
            if (tex_url.Value != null)
                Destroy(tex_url.Value);
        imageTextures.Clear();
        imageDownloadStatus.Clear();
        Resources.UnloadUnusedAssets();
    }

    public void Clean(string url)
    {
        if (imageTextures.ContainsKey(url) && imageTextures[url] != null)
            Destroy(imageTextures[url]);
        imageTextures.Remove(url);
        imageDownloadStatus.Remove(url);
        Resources.UnloadUnusedAssets();
    }

    public void CleanTemp()
    {
        foreach (string url in imageTemp)
        {
            if (imageTextures.ContainsKey(url) && imageTextures[url] != null)
                Destroy(imageTextures[url]);
            imageTextures.Remove(url);
            imageDownloadStatus.Remove(url);
        }
        imageTemp.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Cache(浮く)したTextureを登録する。
    /// </summary>
    public void Cache(string url, Sprite tex)
    {
        // The sprite is marked Succeeded at once, so later LoadImage calls for this URL return it
        // without downloading.
        imageTextures[url] = tex;
        imageDownloadStatus[url] = DownloadStatus.Succeeded;
    }

    public bool IsCached(string url)
    {
        // Returns true only when a non-null sprite is stored for the URL and its status is
        // Succeeded.
        return imageTextures.ContainsKey(url) && imageDownloadStatus.ContainsKey(url) &&
            imageTextures[url] != null && imageDownloadStatus[url] == DownloadStatus.Succeeded;
    }
}
