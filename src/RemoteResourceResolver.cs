/*
 * Fetches the remote top and title background images and the player's avatar icon, and publishes
 * them as reactive sprites. Load takes URLs from the first top-display entry, or from PlayerPrefs
 * when the response is null, and starts the downloads. Their callbacks fill the properties later,
 * so Load returns before any image arrives, and IsTitleBGLoaded lets callers wait for the title
 * image. An avatar preview is staged separately and then copied into the avatar icon by
 * ApplyPreviewImage.
 */
using System;
using System.IO;
using System.Linq;
using AsyncOperationLoader;
using AsyncOperationLoader.Operation;
using WELVOVEX;
using Networking;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using AsyncOperation = AsyncOperationLoader.Operation.AsyncOperation;

public class RemoteResourceResolver : IResourceResolver
{
    TopImageInfo[] _topImage;

    private readonly ReactiveProperty<Sprite> _topBackgroundProperty = new ReactiveProperty<Sprite>();
    public IReadOnlyReactiveProperty<Sprite> TopBackgroundProperty => _topBackgroundProperty;
    Sprite _topSprite;

    private readonly ReactiveProperty<Sprite> _titleBackgroundProperty = new ReactiveProperty<Sprite>();
    public IReadOnlyReactiveProperty<Sprite> TitleBackgroundProperty => _titleBackgroundProperty;
    Sprite _titleSprite;

    private readonly ReactiveProperty<Sprite> _avatarIconProperty = new ReactiveProperty<Sprite>();

    public IReadOnlyReactiveProperty<Sprite> AvatarIconProperty
    {
        get { return _avatarIconProperty; }
    }

    private readonly ReactiveProperty<Sprite> _avatarPreviewIconProperty = new ReactiveProperty<Sprite>();

    public IReadOnlyReactiveProperty<Sprite> AvatarPreviewIconProperty => _avatarPreviewIconProperty;
    /// <summary>
    /// Becomes true when the title download callback runs, even with a null sprite, or at once when
    /// there is no title URL; nothing in this class sets it back to false.
    /// </summary>
    public bool _isTitleBGLoaded;

    public Sprite TitleSprite =>
        _titleSprite;

    public bool IsTitleBGLoaded => _isTitleBGLoaded;

    public RemoteResourceResolver()
    {
        Debug.Log("RemoteResourceResolver Init");
    }

    public async UniTask Load()
    {
        Debug.Log("RemoteResourceResolver Load");
        _topImage = await Api.Images.GetTopDisplay();
        string topUrl = string.Empty;
        string titleUrl = string.Empty;
        // A null response leaves the sound flag untouched and falls back to the URLs saved by the
        // last successful call; an empty array stores empty URLs.
        if (_topImage != null)
        {
            topUrl = _topImage.Length > 0 ? _topImage[0].topUrl : "";
            titleUrl = _topImage.Length > 0 ? _topImage[0].titleUrl : "";
            // SoundManager.ENABLE_FEATURE is static, and Load only ever turns it off, when there
            // are no entries or when the first entry has no musicId.
            if (_topImage.Length > 0)
            {
                if (_topImage[0].musicId == null)
                {
                    SoundManager.ENABLE_FEATURE = false;
                }
            }
            else
            {
                SoundManager.ENABLE_FEATURE = false;
            }

            if (SoundManager.ENABLE_FEATURE)
            {
                SoundManager.Instance.listIndexSound =
                    _topImage.Length > 0 ? _topImage[0].musicId.ToList() : new System.Collections.Generic.List<int>();
                SoundManager.Instance.listIDInTop =
                    _topImage.Length > 0 ? _topImage[0].musicId.ToList() : new System.Collections.Generic.List<int>();
            }

            // Saved so that a later null response can still show the same backgrounds.
            PlayerPrefs.SetString("topUrl", topUrl);
            PlayerPrefs.SetString("titleUrl", titleUrl);
        }
        else
        {
            topUrl = PlayerPrefs.GetString("topUrl");
            titleUrl = PlayerPrefs.GetString("titleUrl");
        }

        if (!string.IsNullOrEmpty(topUrl))
        {
            // Downloads are requested with CROP at 1920 by 1080; a null sprite from the callback
            // leaves the property's previous value in place.
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(topUrl,
                delegate(Sprite imgSprite, object[] @params)
                {
                    _topSprite = imgSprite;
                    if (_topSprite != null)
                    {
                        _topBackgroundProperty.Value = _topSprite;
                    }
                }, ImageAction.CROP, 1920, 1080);
        }

        if (!string.IsNullOrEmpty(titleUrl))
        {
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(titleUrl,
                delegate(Sprite imgSprite, object[] @params)
                {
                    _titleSprite = imgSprite;
                    if (_titleSprite != null)
                    {
                        _titleBackgroundProperty.Value = _titleSprite;
                    }

                    _isTitleBGLoaded = true;
                }, ImageAction.CROP, 1920, 1080);
        }
        else
        {
            _isTitleBGLoaded = true;
        }
    }

    public async UniTask LoadAvatarIcon()
    {
        bool isAvatarLoader = false;
        // A saved avatar path takes priority over the built-in icon list.
        string avatarPath = PlayerPrefs.GetString("AvaIconPath", string.Empty);
        if (!string.IsNullOrEmpty(avatarPath))
        {
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(PlayerPrefs.GetString("AvaIconPath"),
                delegate(Sprite imgSprite, object[] @params)
                {
                    if (imgSprite != null)
                    {
                        _avatarIconProperty.Value = imgSprite;
                    }

                    isAvatarLoader = true;
                }, ImageAction.CROP, 256, 256);
        }
        else
        {
            // Without a saved path, the stored ICON_INDEX picks from UserIconList once AssetModels
            // reports loaded; an index past the end falls back to 0, so index 7 with five icons
            // gives icon 0.
            int iconIndex = PlayerPrefs.GetInt("ICON_INDEX", 0);
            await UniTask.WaitUntil(() => AssetModels.Instance.IsLoaded, PlayerLoopTiming.Update);
            _avatarIconProperty.Value =
                AssetModels.Instance.UserIconList[iconIndex >= AssetModels.Instance.UserIconList.Count ? 0 : iconIndex];
            isAvatarLoader = true;
        }
        // Polls every Update until either branch has set the flag; in the download branch that
        // happens in the callback, whether or not a sprite came back.
        await UniTask.WaitUntil(() => isAvatarLoader, PlayerLoopTiming.Update);
    }

    public void LoadAvatarPreviewImage(string path)
    {
        // Reads the file synchronously, corrects its rotation, then resamples and crops it to 512
        // by 512 before staging it as the preview.
        var texture2D = ImagePicker.LoadTextureCorrectRotation(File.ReadAllBytes(path));
        texture2D = TextureTools.ResampleAndCrop(texture2D, 512, 512);
        _avatarPreviewIconProperty.Value = SpriteFromTexture2D(texture2D);
    }

    public void LoadAvatarPreviewImage(Sprite icon)
    {
        _avatarPreviewIconProperty.Value = icon;
    }

    public void ApplyPreviewImage()
    {
        if (_avatarPreviewIconProperty.Value != null)
        {
            _avatarIconProperty.Value = _avatarPreviewIconProperty.Value;
            // The preview is cleared once applied, so the next preview is published afresh.
            _avatarPreviewIconProperty.Value = null;
        }
    }

    public void Dispose()
    {
        _avatarPreviewIconProperty.Dispose();
    }

    /// <summary>
    /// Wraps the whole texture with a centred pivot at 100 pixels per unit; a null texture gives a
    /// null sprite, which ApplyPreviewImage then ignores.
    /// </summary>
    private Sprite SpriteFromTexture2D(Texture2D texture)
    {
        if (texture == null)
        {
            return null;
        }

        return Sprite.Create(texture, new UnityEngine.Rect(0.0f, 0.0f, texture.width, texture.height),
            new Vector2(0.5f, 0.5f), 100.0f);
    }
}
