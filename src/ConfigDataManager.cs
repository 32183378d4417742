/*
 * Loads nine master-data containers through the injected loader set and exposes them, with id
 * lookups, to the rest of the game. Load clears isLoaded, awaits every loader as one group, copies
 * each loader's asset into its field and then raises isLoaded, so callers can poll that flag. The
 * lookup methods read those fields and assume loading has finished; until then the container
 * fields are still null.
 */
using System;
using System.Linq;
using AsyncOperationLoader;
using AsyncOperationLoader.Preset.SO;
using Cysharp.Threading.Tasks;
using WELVOVEX;
using MasterConverter;
using NHAssetBundle.ExtensionMethods;
using Networking;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

public class ConfigDataManager : IAsyncLoadable
{
    private MasterStoreBicycleContainer m_masterStoreBicycleContainer;
    public MasterStoreBicycleContainer masterStoreBicycleContainer => m_masterStoreBicycleContainer;
    private MasterStoreShirtContainer m_masterShirtStoreContainer;
    public MasterStoreShirtContainer masterShirtStoreContainer => m_masterShirtStoreContainer;
    private MasterStoreHelmetContainer m_masterHelmetStoreContainer;
    public MasterStoreHelmetContainer masterHelmetStoreContainer => m_masterHelmetStoreContainer;
    private MasterRankContainer m_masterRankContainer;
    public MasterRankContainer masterRankContainer => m_masterRankContainer;
    private MasterItemContainer m_masterItemContainer;
    public MasterItemContainer masterItemContainer => m_masterItemContainer;
    private MasterItemSkillContainer m_masterItemSkillContainer;
    public MasterItemSkillContainer masterItemSkillContainer => m_masterItemSkillContainer;
    private MasterStorePointContainer m_masterStorePointContainer;
    public MasterStorePointContainer masterStorePointContainer => m_masterStorePointContainer;
    private MasterCharacterContainer m_masterCharacterContainer;
    public MasterCharacterContainer masterCharacterContainer => m_masterCharacterContainer;
    private MasterUserIconContainer m_masterUserIconContainer;
    public MasterUserIconContainer masterUserIconContainer => m_masterUserIconContainer;
    /// <summary>
    /// Supplies the loaders; each one is used twice, once to await it and once to read its asset.
    /// </summary>
    private readonly MasterLoaderInjector m_loaderInjector;
    /// <summary>
    /// Set true only after all nine fields are assigned; Load resets it first, so it reads false
    /// while a reload is running.
    /// </summary>
    public bool isLoaded;

    [Inject]
    public ConfigDataManager(MasterLoaderInjector loaderInjector)
    {
        Debug.Log("ConfigDataManager init");
        m_loaderInjector = loaderInjector;
    }

    /// <summary>
    /// isLoaded is cleared before the await so it never reports true for a load that is still in
    /// progress.
    /// </summary>
    public async UniTask Load()
    {
        isLoaded = false;
        await ((IAsyncLoadable)this).LoadAsync();
    }

    async UniTask IAsyncLoadable.LoadAsync()
    {
        // Awaiting the projected sequence of UniTasks waits for the whole group, as UniTask treats
        // an awaited task sequence as WhenAll, so none of the assets below is read before every
        // loader has finished.
        await new IAssetLoader<IMasterContainer>[]
        {
            m_loaderInjector.StoreBicycle, m_loaderInjector.StoreShirt,
            m_loaderInjector.Rank, m_loaderInjector.Item, m_loaderInjector.ItemSkill,
            m_loaderInjector.StorePoint, m_loaderInjector.StoreHelmet, m_loaderInjector.Character,
            m_loaderInjector.UserIcon
        }.Select(async x => await x);
        // The fields are replaced only here, in one synchronous run after the await, so a reload
        // swaps every container together.
        m_masterStoreBicycleContainer = m_loaderInjector.StoreBicycle.asset;
        m_masterShirtStoreContainer = m_loaderInjector.StoreShirt.asset;
        m_masterRankContainer = m_loaderInjector.Rank.asset;
        m_masterItemContainer = m_loaderInjector.Item.asset;
        m_masterItemSkillContainer = m_loaderInjector.ItemSkill.asset;
        m_masterStorePointContainer = m_loaderInjector.StorePoint.asset;
        m_masterHelmetStoreContainer = m_loaderInjector.StoreHelmet.asset;
        m_masterCharacterContainer = m_loaderInjector.Character.asset;
        m_masterUserIconContainer = m_loaderInjector.UserIcon.asset;
        isLoaded = true;
    }

    public void Unload()
    {
    }

    /// <summary>
    /// Looks the id up in the container's IdIndexer and returns the result only when its IsValid
    /// holds; otherwise a newly constructed record is returned in its place. The six getters below
    /// repeat this pattern for their own containers.
    /// </summary>
    public MasterStoreBicycle GetMasterBicycleStore(int id)
    {
        m_masterStoreBicycleContainer.IdIndexer.TryGetValue(id, out var model);
        return model.IsValid ? model : new MasterStoreBicycle();
    }

    public MasterStoreShirt GetMasterStoreShirt(int id)
    {
        m_masterShirtStoreContainer.IdIndexer.TryGetValue(id, out var model);
        return model.IsValid ? model : new MasterStoreShirt();
    }
    
    public MasterStoreHelmet GetMasterStoreHelmet(int id)
    {
        m_masterHelmetStoreContainer.IdIndexer.TryGetValue(id, out var model);
        return model.IsValid ? model : new MasterStoreHelmet();
    }

    public MasterRank GetMasterRank(int id)
    {
        m_masterRankContainer.IdIndexer.TryGetValue(id, out var model);
        return model.IsValid ? model : new MasterRank();
    }

    public MasterItem GetMasterItem(int id)
    {
        m_masterItemContainer.IdIndexer.TryGetValue(id, out var model);
        return model.IsValid ? model : new MasterItem();
    }

    public MasterItemSkill GetMasterItemSkill(int id)
    {
        m_masterItemSkillContainer.IdIndexer.TryGetValue(id, out var model);
        return model.IsValid ? model : new MasterItemSkill();
    }

    public MasterStorePoint GetMasterStorePoint(int id)
    {
        m_masterStorePointContainer.IdIndexer.TryGetValue(id, out var model);
        return model.IsValid ? model : new MasterStorePoint();
    }

    /// <summary>
    /// Unlike the indexed getters, this scans DataList in order for the first entry whose
    /// MasterCharacterId matches and has no IsValid fallback, so an unmatched id yields the type's
    /// default value.
    /// </summary>
    public MasterCharacter GetMasterCharacter(int id)
    {
        return m_masterCharacterContainer.DataList.FirstOrDefault(x => id == x.MasterCharacterId);
    }
}
