using System;
using System.Collections.Generic;
using OniUI;
using WELVOVEX;
using UniRx.Async;
using UnityEngine;
using Zenject;

/// <summary>
/// The player's place in the ranking-point ranking and the rank sprites: the rank level's badge
/// (master rank ImgPath) and the index badge of positions 1 to 3. Sprites load in the background,
/// so GetRankSprite gives null until its sprite has arrived.
/// </summary>
public class UserRankLevelResolver : IDisposable
{
    private const string RankIndexLoadId = "RankIndex{0}";

    private readonly MasterRankContainer m_masterRankContainer;
    private readonly ReactiveProperty<Sprite> m_rankReactiveProperty = new ReactiveProperty<Sprite>();
    public IReadOnlyReactiveProperty<Sprite> RankReactiveProperty => m_rankReactiveProperty;

    public PlayerRankLevel PlayerRankLevel { get; private set; }

    private readonly Dictionary<string, AssetImageLoaderBase> m_loaders = new Dictionary<string, AssetImageLoaderBase>();

    [Inject]
    public UserRankLevelResolver(ConfigDataManager configDataManager)
    {
        m_masterRankContainer = configDataManager.masterRankContainer;
    }

    /// <summary>
    /// Reads the player's rank level from the server and starts loading its badge, which then
    /// reaches RankReactiveProperty.
    /// </summary>
    public async UniTask Load()
    {
        PlayerRankLevel = await Networking.Api.RankLevel.GetPlayerRankLevel(RuntimeData.user.info.userId);
        var rankId = PlayerRankLevel?.RankId ?? 0;
        if (rankId == 0)
        {
            m_rankReactiveProperty.Value = null;
            return;
        }
        var path = RankImagePath(rankId);
        var sprite = LoadSprite(path, () => m_rankReactiveProperty.Value = m_loaders[path].asset as Sprite);
        if (sprite != null)
        {
            m_rankReactiveProperty.Value = sprite;
        }
    }

    public Sprite GetRankSprite(int rankId)
    {
        return LoadSprite(RankImagePath(rankId), null);
    }

    public Sprite GetRankIndexSprite(int position)
    {
        return LoadSprite(string.Format(RankIndexLoadId, position), null);
    }

    private string RankImagePath(int rankId)
    {
        m_masterRankContainer.IdIndexer.TryGetValue(rankId, out var rank);
        return rank.IsValid ? rank.ImgPath : null;
    }

    /// <summary>
    /// The sprite if it is loaded; otherwise starts its load once and gives null.
    /// </summary>
    private Sprite LoadSprite(string loadId, Action onComplete)
    {
        if (string.IsNullOrEmpty(loadId))
        {
            return null;
        }
        if (m_loaders.TryGetValue(loadId, out var loader))
        {
            return loader.asset as Sprite;
        }
        loader = new SelectableAssetImageLoader();
        m_loaders[loadId] = loader;
        loader.onComplete = onComplete;
        try
        {
            loader.Load<Sprite>(loadId);
        }
        catch (Exception e)
        {
            Debug.LogWarning($"Rank sprite {loadId}: {e.Message}");
        }
        return loader.asset as Sprite;
    }

    public void Dispose()
    {
        foreach (var loader in m_loaders.Values)
        {
            loader.Unload();
        }
        m_loaders.Clear();
        m_rankReactiveProperty.Dispose();
    }
}
