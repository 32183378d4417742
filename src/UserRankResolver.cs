/*
 * Works out the player's rank from rank points and master rank data, publishes the rank level and
 * its sprite, and claims rank-point rewards whose conditions are met. Construction takes the rank
 * container from ConfigDataManager, sets the rank from the current user info and starts Load
 * without waiting for it. Load fetches the condition models and the player's entries together,
 * then claims rewards and refreshes the rank. Each SetRankPoint replaces the image loader, and the
 * sprite property updates when that load completes.
 */
using OniUI;
using System.Collections.Generic;
using System.Linq;
using AsyncOperationLoader;
using AsyncOperationLoader.Operation;
using WELVOVEX;
using Networking;
using UniRx.Async;
using UnityEngine;
using Zenject;

public class UserRankResolver : IRankingResolver
{
    private readonly MasterRankContainer m_masterRankContainer;

    private readonly ReactiveProperty<Sprite> m_rankReactiveProperty = new ReactiveProperty<Sprite>();
    public IReadOnlyReactiveProperty<Sprite> RankReactiveProperty => m_rankReactiveProperty;

    private readonly ReactiveProperty<int> m_rankLevelReactiveProperty = new ReactiveProperty<int>();
    public IReadOnlyReactiveProperty<int> RankLevelReactiveProperty => m_rankLevelReactiveProperty;

    private OniUI.AssetImageLoaderBase loadInstance;
    private Sprite m_rankSprite;
    public Sprite RankSprite => m_rankSprite;

    private RankingPointConditionModel[] rankModels;
    private PlayerRankingPointCondition[] playerRanks;
    private int m_rankPoint;

    [Inject]
    public UserRankResolver(ConfigDataManager configDataManager)
    {
        // The container reference is copied once here, so ConfigDataManager must have finished
        // loading before this resolver is constructed.
        m_masterRankContainer = configDataManager.masterRankContainer;
        Init();
    }

    private void Init()
    {
        SetRankPoint(RuntimeData.user.info.pointRank);
        Load();
    }

    /// <summary>
    /// async void: the constructor cannot await it, and its failures reach no caller.
    /// </summary>
    public async void Load()
    {
        await UniTask.WhenAll(GetRankPointConditionModelList(), GetPlayerRankingPointList());
        await IsLevelUpAndCollectRankPoint();
    }

    /// <summary>
    /// Requires rankModels and playerRanks from Load. Entries with status 0 are matched to their
    /// condition model by id and, when IsCollectRankPoint holds, claimed all together. The rank
    /// read before the first GetUserInfo is compared with the one read after the second, and true
    /// means it went up.
    /// </summary>
    public async UniTask<bool> IsLevelUpAndCollectRankPoint()
    {
        int oldRank = GetRank(RuntimeData.user.info.pointRank);
        await Api.User.GetUserInfo();

        var list = playerRanks.Where(x => x.status == 0).ToList();
        List<RankingPointConditionModel> lLevelUp = new List<RankingPointConditionModel>();
        
        foreach (var playerRank in list)
        {
            var rankModel = rankModels.FirstOrDefault(x => x.id == playerRank.rankingPointConditionId);
            if (null != rankModel && IsCollectRankPoint(rankModel))
                lLevelUp.Add(rankModel);
        }
        
        List<UniTask> lTask = new List<UniTask>();
        foreach (var levelUp in lLevelUp)
        {
            lTask.Add(CollectRankPoint(levelUp.id));
        }
        
        await UniTask.WhenAll(lTask);

        await Api.User.GetUserInfo();

        int newRank = GetRank(RuntimeData.user.info.pointRank);
        
        SetRankPoint(RuntimeData.user.info.pointRank);

        Debug.Log("islevelup: " + (newRank > oldRank));
        return newRank > oldRank;
    }

    private async UniTask CollectRankPoint(int rankId)
    {
        await Api.Rank.PutEarnRewardRankingPoint(rankId);
    }


    /// <summary>
    /// Type 1 compares best power, type 2 best speed, and type 3 total distance divided by 1000, so
    /// 12500 gives 12.5 and meets a condition of 12; any other type is never collected.
    /// </summary>
    private bool IsCollectRankPoint(RankingPointConditionModel rankingConditionModel)
    {
        switch (rankingConditionModel.type)
        {
            case 1:
                if (RuntimeData.user.info.best.powerMax >= rankingConditionModel.completeCondition)
                    return true;

                break;
            case 2:
                if (RuntimeData.user.info.best.speedMax >= rankingConditionModel.completeCondition)
                    return true;

                break;
            case 3:
                if (RuntimeData.user.info.totalDistance / 1000f >= rankingConditionModel.completeCondition)
                    return true;

                break;
        }

        return false;
    }

    public void SetRankPoint(int rankPoint)
    {
        m_rankPoint = rankPoint;
        var rankLevel = GetRank();
        m_rankLevelReactiveProperty.Value = rankLevel;
        LoadAsset(GetRankImagePath(rankPoint));
        
        Debug.Log("Rank: " + rankLevel);
    }

    public int GetRank()
    {
        return GetRank(m_rankPoint);
    }

    public string GetRankImagePath(int rankPoint)
    {
        return GetMasterRankById(GetRank(rankPoint)).ImgPath;
    }

    public int GetRank(int rankPoint)
    {
        // Only ranks named in RuntimeData.rankingPoints and found valid by Symbol take part,
        // sorted by Id; their RankPoint thresholds come from the master data.
        var constraint = RuntimeData.rankingPoints
            .OrderBy(x => x.point)
            .Select(x => m_masterRankContainer.DataList.FirstOrDefault(t => t.Symbol == x.name))
            .Where(x => x.IsValid)
            .OrderBy(x => x.Id).ToList();
        var count = 0;
        // Returns the Id before the first rank whose RankPoint exceeds the points, or the last Id
        // if none does. With thresholds 0, 100 and 300 on Ids 1 to 3, 150 gives 2, 500 gives 3 and
        // -5 gives 0; an empty list also gives 0.
        foreach (var rank in constraint)
        {
            if (rankPoint < rank.RankPoint)
            {
                return rank.Id - 1;
            }

            if (++count == constraint.Count)
            {
                return rank.Id;
            }
        }

        return 0;
    }

    public MasterRank GetMasterRank()
    {
        return GetMasterRankById(GetRank());
    }

    public MasterRank GetMasterRankById(int id)
    {
        m_masterRankContainer.IdIndexer.TryGetValue(id, out var model);
        return model.IsValid ? model : new MasterRank();
    }

    private async UniTask GetRankPointConditionModelList()
    {
        var data = await Api.Rank.GetRankPointConditionModelList();
        rankModels = data;
    }

    private async UniTask GetPlayerRankingPointList()
    {
        var data = await Api.Rank.GetPlayerRankingPointList();
        playerRanks = data;
    }

    private void LoadAsset(string loadPath)
    {
        // The previous loader is unloaded first, so OnComplete reads from the loader of the latest
        // request.
        if (loadInstance != null)
        {
            loadInstance.Unload();
            loadInstance = null;
        }

        loadInstance = new SelectableAssetImageLoader();
        loadInstance.onComplete = OnComplete;
        loadInstance.Load<Sprite>(loadPath);
    }

    private void OnComplete()
    {
        OnSetAsset(loadInstance.asset);
    }

    /// <summary>
    /// Null assets and anything that is not a Sprite are ignored, leaving the current rank sprite
    /// published.
    /// </summary>
    private void OnSetAsset(UnityEngine.Object originAsset)
    {
        if (originAsset == null)
        {
            return;
        }

        if (originAsset is Sprite)
        {
            m_rankSprite = originAsset as Sprite;
            m_rankReactiveProperty.Value = m_rankSprite;
        }
    }
}
