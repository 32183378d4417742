/*
 * Downloads an image from a URL and shows it as a sprite on this object's Image, and can make this
 * object's Button open a link. SetImage starts the download without waiting for it. A failed
 * request is only logged, and the current sprite is kept.
 */
using UniRx.Async;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LoadOnlineImageToCanvas : MonoBehaviour
{
    public string link;

    private bool linkListenerAdded;

    public void SetImage(string imageUrl)
    {
        // Calling again before the first download ends starts a second request; whichever finishes
        // last sets the sprite.
        DownloadImage(imageUrl).Forget();
    }

    private async UniTask DownloadImage(string MediaUrl)
    {
        var webRequestTexture = UnityWebRequestTexture.GetTexture(MediaUrl);
        await webRequestTexture.SendWebRequest();

        if (webRequestTexture.result == UnityWebRequest.Result.ConnectionError || webRequestTexture.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError("MediaUrl: " + MediaUrl + " - " + webRequestTexture.error);
        }
        else
        {
            var myTexture = ((DownloadHandlerTexture)webRequestTexture.downloadHandler).texture;
            // The sprite covers the whole texture with a centred pivot at 100 pixels per unit.
            var sprite = SpriteFromTexture2D(myTexture);
            gameObject.GetComponent<Image>().sprite = sprite;
        }
    }

    private Sprite SpriteFromTexture2D(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
    }

    /// <summary>
    /// Only the first call adds a listener. The listener reads the field link, so it opens the
    /// latest url.
    /// </summary>
    public void SetUpLink(string url)
    {
        link = url;
        if (linkListenerAdded)
        {
            return;
        }
        linkListenerAdded = true;
        gameObject.GetComponent<Button>().onClick.AddListener(() => {
            Application.OpenURL(link);
        });
    }
}
