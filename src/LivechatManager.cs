/*
 * Keeps a capped chat log under TextsBox, built from MessagePrefab instances. SendMessageToChat
 * tracks plain text entries in messageList. SendLiveChat tracks chat items in liveMessageList and
 * starts a background avatar download for each one that has an icon URL. Each downloaded sprite is
 * stored against its item in downloadedAvatars. DestroyLiveItem, used by both the cap and
 * ClearChat, can then destroy the sprite and its texture along with the item.
 */
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LivechatManager : MonoBehaviour
{
    [SerializeField]
    GameObject TextsBox;

    [SerializeField]
    GameObject MessagePrefab;

    /// <summary>
    /// A value of zero or less turns off the cap in both send methods.
    /// </summary>
    [SerializeField]
    float MaxMessage = 30;

    List<Messsage> messageList = new List<Messsage>();

    List<GameObject> liveMessageList = new List<GameObject>();

    /// <summary>
    /// Holds only sprites made from downloaded textures, keyed by their chat item; an entry is
    /// removed when its item goes through DestroyLiveItem.
    /// </summary>
    Dictionary<GameObject, Sprite> downloadedAvatars = new Dictionary<GameObject, Sprite>();

    public void SendMessageToChat(string text)
    {
        // The oldest entry is removed before adding, so with MaxMessage 30 a full list of 30 stays
        // at 30.
        if (messageList.Count >= MaxMessage && MaxMessage > 0)
        {
            Destroy(messageList[0].textObject.gameObject);
            messageList.Remove(messageList[0]);
        }

        Messsage newMessage = new Messsage();

        newMessage.text = text;

        GameObject newText = Instantiate(MessagePrefab, TextsBox.transform);

        newMessage.textObject = newText.GetComponent<Text>();

        newMessage.textObject.text = newMessage.text;

        messageList.Add(newMessage);
    }

    public void SendLiveChat(ChatMessage m)
    {
        if (liveMessageList.Count >= MaxMessage && MaxMessage > 0)
        {
            DestroyLiveItem(liveMessageList[0]);
            liveMessageList.Remove(liveMessageList[0]);
        }

        GameObject newText = Instantiate(MessagePrefab, TextsBox.transform);
        newText.SetActive(false);
        newText.GetComponent<UIItemLiveChat>().SetupData(m.sender.name + ": " + m.content, m.sender.iconId);
        if (m.sender.iconUrl != null)
        {
            DownloadImageAsync(m.sender.iconUrl, newText).Forget();
        }
        liveMessageList.Add(newText);

        newText.SetActive(true);
    }

    public void ClearChat()
    {
        // Only live items are cleared; entries from SendMessageToChat remain in messageList.
        if (liveMessageList.Count == 0) return;

        foreach (var item in liveMessageList)
        {
            DestroyLiveItem(item);
        }
        liveMessageList.Clear();
    }

    private async UniTask DownloadImageAsync(string url, GameObject a = null)
    {
        var img = a.GetComponentInChildren<UIItemLiveChat>().Avatar;
        var webRequestTexture = UnityWebRequestTexture.GetTexture(url);
        await webRequestTexture.SendWebRequest();

        if (webRequestTexture.result == UnityWebRequest.Result.ConnectionError || webRequestTexture.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError("MediaUr: " + url + " - " + webRequestTexture.error);
        }
        else
        {
            var myTexture = ((DownloadHandlerTexture)webRequestTexture.downloadHandler).texture;
            // During the await the item may be destroyed by the cap or ClearChat. Unity then
            // compares it equal to null, so the new texture is destroyed instead of kept.
            if (a == null)
            {
                Destroy(myTexture);
                return;
            }
            var sprite = SpriteFromTexture2D(myTexture);
            img.sprite = sprite;
            downloadedAvatars[a] = sprite;
        }
    }

    private Sprite SpriteFromTexture2D(Texture2D texture)
    {
        // Uses the whole texture, a centred pivot and 100 pixels per unit.
        return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
    }

    private void DestroyLiveItem(GameObject item)
    {
        Sprite sprite;
        if (downloadedAvatars.TryGetValue(item, out sprite))
        {
            downloadedAvatars.Remove(item);
            Destroy(sprite.texture);
            Destroy(sprite);
        }
        Destroy(item.gameObject);
    }

}

[System.Serializable]
public class Messsage
{
    public string text;
    public Text textObject;
}
