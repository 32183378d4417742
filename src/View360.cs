/*
 * Switches a panel between two views: a video view, shown when GameController reports a selected
 * player, and a 360 image loaded from a local file and blitted into a render texture.
 */
using UnityEngine;
using UnityEngine.Video;
using LucidSightTools;
using UniRx.Async;

public class View360 : MonoBehaviour
{
    [SerializeField] Material image360Material;
    [SerializeField] GameObject video, image;
    [SerializeField] RenderTexture image360Texture;
    private VideoTimeService vdT;
    private VideoPlayer vp;
    private void Start()
    {
        SingletonMonoBehaviour<GameController>.Instance.OnSelectPlayer += ShowVideo;
        vdT = FindObjectOfType<VideoTimeService>();
    }

    private void OnDestroy()
    {
        // The singleton may already be destroyed during teardown, so it is checked before
        // unsubscribing.
        if (SingletonMonoBehaviour<GameController>.Instance)
            SingletonMonoBehaviour<GameController>.Instance.OnSelectPlayer -= ShowVideo;
    }

    void Update()
    {
    }

    public void ShowVideo(bool isLocalPlayer, string name)
    {
        video.SetActive(true);
        image.SetActive(false);
        vp = video.GetComponent<VideoPlayer>();
    }

    public async UniTask ShowImage360(string path)
    {
        video.SetActive(false);
        image.SetActive(true);
        // Without an assigned texture, a 4096x4096 temporary one is created on first use and
        // reused after that.
        if (image360Texture == null)
            image360Texture = RenderTexture.GetTemporary(4096, 4096);
        Texture2D texture = await MyUtils.GetTextureFromLocalFile(path); ;
        Graphics.Blit(texture, image360Texture);
    }
}
