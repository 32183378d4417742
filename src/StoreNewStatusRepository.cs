/*
 * Tracks which store items (bicycles, avatars, helmets) carry a "new" badge, keeping all of it in
 * PlayerPrefs through the PlayerPrefsRepository base. Each item has its own boolean key, and each
 * category has a summary flag plus a container of item ids already accounted for. CheckStatus
 * compares RuntimeData's store lists against that container to flag unseen items as new and to
 * drop expired or hidden ones. Save and Load move a category's non-new ids into and out of a
 * per-user dictionary, and Backup and Restore snapshot those dictionaries in memory.
 * HasNewStoreItem pushes the combined flag to a reactive property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVOVEX;
using UnityEngine;
using Zenject;

public class StoreNewStatusRepository : PlayerPrefsRepository, IReadOnlyStoreStatusRepository, IDisposable, IRestorable
{
    /// <summary>
    /// Category summary flags; a missing key reads as false.
    /// </summary>
    public bool HasBicycleNewStoreItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(HasBicycleNewStoreItemKey, false);
    public bool HasAvatarNewStoreItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(HasAvatarNewStoreItemKey, false);
    public bool HasHelmetNewStoreItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(HasHelmetNewStoreItemKey, false);

    /// <summary>
    /// Filled by Zenject field injection. Load and CheckStatus use it to look up master store data,
    /// so they must not run before injection.
    /// </summary>
    [Inject]
    private readonly ConfigDataManager m_configDataManager;
    /// <summary>
    /// Updated only when HasNewStoreItem is read, not when Set or Reset change the flags.
    /// </summary>
    private readonly ReactiveProperty<bool> m_newStoreItemReactiveProperty = new ReactiveProperty<bool>();
    public IReadOnlyReactiveProperty<bool> NewStoreItemReactiveProperty => m_newStoreItemReactiveProperty;

    private const string HasBicycleNewStoreItemKey = "HasBicycleNewStoreItem";
    private const string HasAvatarNewStoreItemKey = "HasAvatarNewStoreItem";
    private const string HasHelmetNewStoreItemKey = "HasHelmetNewStoreItem";
    private const string BicycleStoreItemDictionaryKey = "BicycleStoreItemContainerList";
    private const string AvatarStoreItemDictionaryKey = "AvatarStoreItemContainerList";
    private const string HelmetStoreItemDictionaryKey = "HelmetStoreItemContainerList";
    private const string BicycleStoreItemContainerKey = "BicycleStoreItemContainer";
    private const string AvatarStoreItemContainerKey = "AvatarStoreItemContainer";
    private const string HelmetStoreItemContainerKey = "HelmetStoreItemContainer";

    private string m_BicycleStoreDataBackupString;
    private string m_AvatarStoreDataBackupString;
    private string m_HelmetStoreDataBackupString;

    [Inject]
    public StoreNewStatusRepository()
    {
    }

    #region 複数ユーザー管理用
    /// <summary>
    /// Per-user id arrays keyed by user id, read through Get on each access with an empty object as
    /// default. Save writes them and Load reads them.
    /// </summary>
    private Dictionary<int, int[]> BicycleStoreItemDictionary => 
        ((IReadOnlyPlayerPrefsRepository)this).Get<Dictionary<int, int[]>>(BicycleStoreItemDictionaryKey, "{}");
    
    private Dictionary<int, int[]> AvatarStoreItemDictionary => 
        ((IReadOnlyPlayerPrefsRepository)this).Get<Dictionary<int, int[]>>(AvatarStoreItemDictionaryKey, "{}");

    private Dictionary<int, int[]> HelmetStoreItemDictionary => 
        ((IReadOnlyPlayerPrefsRepository)this).Get<Dictionary<int, int[]>>(HelmetStoreItemDictionaryKey, "{}");
    #endregion

    /// <summary>
    /// Ids of this category already accounted for; CheckStatus flags an id missing from it as new
    /// unless it is equipped. A missing key reads as an empty array, and each access calls Get
    /// again.
    /// </summary>
    private int[] BicycleStoreItemContainer
    {
        get => ((IReadOnlyPlayerPrefsRepository)this).Get<int[]>(BicycleStoreItemContainerKey, "[]");
        set => ((IPlayerPrefsRepository)this).Set<int[]>(BicycleStoreItemContainerKey, value);
    }

    private int[] AvatarStoreItemContainer
    {
        get => ((IReadOnlyPlayerPrefsRepository)this).Get<int[]>(AvatarStoreItemContainerKey, "[]");
        set => ((IPlayerPrefsRepository)this).Set<int[]>(AvatarStoreItemContainerKey, value);
    }

    private int[] HelmetStoreItemContainer
    {
        get => ((IReadOnlyPlayerPrefsRepository)this).Get<int[]>(HelmetStoreItemContainerKey, "[]");
        set => ((IPlayerPrefsRepository)this).Set<int[]>(HelmetStoreItemContainerKey, value);
    }

    /// <summary>
    /// Per-item badge key built from the enum name and id, e.g. Bicycle with id 12 gives
    /// BicycleStoreItemNewBadge12.
    /// </summary>
    private string ConvertToKey(StoreItemType type, int masterStoreItemId) => 
        $"{type}StoreItemNewBadge{masterStoreItemId}";

    public bool Get(StoreItemType type, int masterStoreItemId)
    {
        var key = ConvertToKey(type, masterStoreItemId);
        // An item with no stored badge reads as not new.
        return ((IReadOnlyPlayerPrefsRepository)this).GetBool(key, false);
    }

    /// <summary>
    /// Restores a user's container only when that category has no container key yet. It first
    /// deletes the badge key of every master item in the category so old badges do not survive,
    /// then writes the saved ids as the container.
    /// </summary>
    public void Load(int userId)
    {
        if (!PlayerPrefs.HasKey(BicycleStoreItemContainerKey) &&BicycleStoreItemDictionary.TryGetValue(userId, out var item1))
        {
            foreach (var master in m_configDataManager.masterStoreBicycleContainer.DataList)
            {
                Delete(StoreItemType.Bicycle, master.Id);
            }
            BicycleStoreItemContainer = item1;
        }
        if (!PlayerPrefs.HasKey(AvatarStoreItemContainerKey) && AvatarStoreItemDictionary.TryGetValue(userId, out var item2))
        {
            foreach (var master in m_configDataManager.masterShirtStoreContainer.DataList)
            {
                Delete(StoreItemType.Avatar, master.Id);
            }
            AvatarStoreItemContainer = item2;
        }
        if (!PlayerPrefs.HasKey(HelmetStoreItemContainerKey) &&HelmetStoreItemDictionary.TryGetValue(userId, out var item3)) 
        {
            foreach (var master in m_configDataManager.masterHelmetStoreContainer.DataList)
            {
                Delete(StoreItemType.Helmet, master.Id);
            }
            HelmetStoreItemContainer = item3;
        }
    }
    

    public void CheckStatus()
    {
        // Equipped items never keep a badge: their badge is cleared here, and the loops below skip
        // flagging them.
        if (Get(StoreItemType.Avatar, RuntimeData.user.info.garage.useAvatarId))
        {
            Set(StoreItemType.Avatar, RuntimeData.user.info.garage.useAvatarId, false);
        }

        if (Get(StoreItemType.Bicycle, RuntimeData.user.info.garage.useBicycleId))
        {
            Set(StoreItemType.Bicycle, RuntimeData.user.info.garage.useBicycleId, false);
        }

        if (Get(StoreItemType.Helmet, RuntimeData.user.info.garage.useHelmetId))
        {
            Set(StoreItemType.Helmet, RuntimeData.user.info.garage.useHelmetId, false);
        }

        var isNeedReset = false;
        foreach (var bicycle in RuntimeData.bicycleStores)
        {
            var masterBicycle = m_configDataManager.GetMasterBicycleStore(bicycle.id);
            // Expired items, and items whose master entry is invalid or hidden, lose their badge
            // and are skipped.
            if (bicycle.IsExpired || !masterBicycle.IsValid || (masterBicycle.IsValid && masterBicycle.IsHide))
            {
                isNeedReset = true;
                Delete(StoreItemType.Bicycle, bicycle.id);
                continue;
            }
    
            // An id not yet in the container counts as newly listed and is flagged. Set never adds
            // to the container, so the same id is flagged again on each check until ResetIfNeeded,
            // Reset or Load rewrite it.
            if (!BicycleStoreItemContainer.Contains(bicycle.id))
            {
                if (RuntimeData.user.info.garage.useBicycleId != bicycle.id)
                {
                    Set(StoreItemType.Bicycle, bicycle.id, true);
                }
            }
        }

        if (isNeedReset)
        {
            // The full id list, removed items included, becomes the new container, and the
            // category flag is cleared if no listed item is still new.
            ResetIfNeeded(StoreItemType.Bicycle, RuntimeData.bicycleStores.Select(x => x.id));
            // All three category passes share this flag, so it is cleared before the next one.
            isNeedReset = false;
        }

        foreach (var avatar in RuntimeData.avatarStores)
        {
            var masterShirtStore = m_configDataManager.GetMasterStoreShirt(avatar.id);
            if (avatar.IsExpired || !masterShirtStore.IsValid || (masterShirtStore.IsValid && masterShirtStore.IsHide))
            {
                isNeedReset = true;
                Delete(StoreItemType.Avatar, avatar.id);
                continue;
            }
                
            if (!AvatarStoreItemContainer.Contains(avatar.id))
            {
                if (RuntimeData.user.info.garage.useAvatarId != avatar.id)
                {
                    Set(StoreItemType.Avatar, avatar.id, true);
                }
            }
        }

        if (isNeedReset)
        {
            ResetIfNeeded(StoreItemType.Avatar, RuntimeData.avatarStores.Select(x => x.id));
            isNeedReset = false;
        }

        foreach (var helmet in RuntimeData.helmetStores)
        {
            var masterHelmet = m_configDataManager.GetMasterStoreHelmet(helmet.id);
            if (helmet.IsExpired || !masterHelmet.IsValid || (masterHelmet.IsValid && masterHelmet.IsHide))
            {
                isNeedReset = true;
                Delete(StoreItemType.Helmet, helmet.id);
                continue;
            }
                
            if (!HelmetStoreItemContainer.Contains(helmet.id))
            {
                if (RuntimeData.user.info.garage.useHelmetId != helmet.id)
                {
                    Set(StoreItemType.Helmet, helmet.id, true);
                }
            }
        }

        if (isNeedReset)
        {
            ResetIfNeeded(StoreItemType.Helmet, RuntimeData.helmetStores.Select(x => x.id));
        }

        // Reads the property only to publish the combined flag to the reactive property.
        _ = HasNewStoreItem;
    }

    public bool HasNewStoreItem
    {
        get
        {
            var result = HasAvatarNewStoreItem || HasBicycleNewStoreItem || HasHelmetNewStoreItem;
            m_newStoreItemReactiveProperty.Value = result;
            return result;
        }
    }

    /// <summary>
    /// Writing true also raises the category flag, but writing false never lowers it. Only
    /// ResetIfNeeded, Reset and DeleteData clear category flags.
    /// </summary>
    public void Set(StoreItemType type, int masterStoreItemId, bool isNew)
    {
        var key = ConvertToKey(type, masterStoreItemId);
        ((IPlayerPrefsRepository)this).SetBool(key, isNew);
            
        if (isNew)
        {
            switch (type)
            {
                case StoreItemType.Bicycle:
                    ((IPlayerPrefsRepository)this).SetBool(HasBicycleNewStoreItemKey, isNew);
                    break;
                case StoreItemType.Avatar:
                    ((IPlayerPrefsRepository)this).SetBool(HasAvatarNewStoreItemKey, isNew);
                    break;
                case StoreItemType.Helmet:
                    ((IPlayerPrefsRepository)this).SetBool(HasHelmetNewStoreItemKey, isNew);
                    break;
            }
        }
    }

    /// <summary>
    /// Removes the per-item key outright, so Get then reads false; category flags and containers
    /// are left as they are.
    /// </summary>
    public void Delete(StoreItemType type, int masterStoreItemId)
    {
        var key = ConvertToKey(type, masterStoreItemId);
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
        
    /// <summary>
    /// Clears the category flag only when every given id reads as not new, then always replaces the
    /// container with the given ids. E.g. three ids with one still new give 2 against 3, so the
    /// flag stays on.
    /// </summary>
    public void ResetIfNeeded(StoreItemType type, IEnumerable<int> masterStoreItemIds)
    {
        var masterStoreItemCount = masterStoreItemIds.Count();
        var unreadNewBadgeCount = masterStoreItemIds.Where(x => !Get(type, x)).Count();
        switch (type)
        {
            case StoreItemType.Bicycle:
                if (masterStoreItemCount == unreadNewBadgeCount)
                {
                    ((IPlayerPrefsRepository)this).SetBool(HasBicycleNewStoreItemKey, false);
                }
                BicycleStoreItemContainer = masterStoreItemIds.ToArray();
                break;
            case StoreItemType.Avatar:
                if (masterStoreItemCount == unreadNewBadgeCount)
                {
                    ((IPlayerPrefsRepository)this).SetBool(HasAvatarNewStoreItemKey, false);
                }
                AvatarStoreItemContainer = masterStoreItemIds.ToArray();
                break;
            case StoreItemType.Helmet:
                if (masterStoreItemCount == unreadNewBadgeCount)
                {
                    ((IPlayerPrefsRepository)this).SetBool(HasHelmetNewStoreItemKey, false);
                }
                HelmetStoreItemContainer = masterStoreItemIds.ToArray();
                break;
        }
    }

    /// <summary>
    /// Unlike ResetIfNeeded, this clears each given id's badge and the category flag every time,
    /// then replaces the container.
    /// </summary>
    public void Reset(StoreItemType type, IEnumerable<int> masterStoreItemIds)
    {
        foreach (var id in masterStoreItemIds)
        {
            Set(type, id, false);
        }
        switch (type)
        {
            case StoreItemType.Bicycle:
                ((IPlayerPrefsRepository)this).SetBool(HasBicycleNewStoreItemKey, false);
                BicycleStoreItemContainer = masterStoreItemIds.ToArray();
                break;
            case StoreItemType.Avatar:
                ((IPlayerPrefsRepository)this).SetBool(HasAvatarNewStoreItemKey, false);
                AvatarStoreItemContainer = masterStoreItemIds.ToArray();
                break;
            case StoreItemType.Helmet:
                ((IPlayerPrefsRepository)this).SetBool(HasHelmetNewStoreItemKey, false);
                HelmetStoreItemContainer = masterStoreItemIds.ToArray();
                break;
        }
    }

    /// <summary>
    /// Copies the raw per-user dictionary strings into memory, defaulting to an empty object.
    /// Restore writes back whatever the last Backup captured, so Backup must come first.
    /// </summary>
    public void Backup()
    {
        m_BicycleStoreDataBackupString = PlayerPrefs.GetString(BicycleStoreItemDictionaryKey, "{}");
        m_AvatarStoreDataBackupString = PlayerPrefs.GetString(AvatarStoreItemDictionaryKey, "{}");
        m_HelmetStoreDataBackupString = PlayerPrefs.GetString(HelmetStoreItemDictionaryKey, "{}");
    }

    public void Restore()
    {
        PlayerPrefs.SetString(BicycleStoreItemDictionaryKey, m_BicycleStoreDataBackupString);
        PlayerPrefs.SetString(AvatarStoreItemDictionaryKey, m_AvatarStoreDataBackupString);
        PlayerPrefs.SetString(HelmetStoreItemDictionaryKey, m_HelmetStoreDataBackupString);
    }

    /// <summary>
    /// Removes the containers and category flags but keeps per-item badge keys and the per-user
    /// dictionaries, so a later Load can restore a user's container.
    /// </summary>
    public void DeleteData()
    {
        PlayerPrefs.DeleteKey(BicycleStoreItemContainerKey);
        PlayerPrefs.DeleteKey(AvatarStoreItemContainerKey);
        PlayerPrefs.DeleteKey(HelmetStoreItemContainerKey);
        PlayerPrefs.DeleteKey(HasBicycleNewStoreItemKey);
        PlayerPrefs.DeleteKey(HasAvatarNewStoreItemKey);
        PlayerPrefs.DeleteKey(HasHelmetNewStoreItemKey);
    }

    /// <summary>
    /// Stores for this user the ids whose badge reads false, replacing any earlier entry. A later
    /// Load makes them the container, so only the other ids get flagged new again.
    /// </summary>
    public void Save(int userId, StoreItemType type, IEnumerable<int> masterStoreItemIds)
    {
        var notReadStoreItemIds = masterStoreItemIds.Where(x => !Get(type, x));
        switch (type)
        {
            case StoreItemType.Bicycle:
                var bicycleStoreItemDictionary = BicycleStoreItemDictionary ?? new Dictionary<int, int[]>();
                bicycleStoreItemDictionary[userId] = notReadStoreItemIds.ToArray();
                ((IPlayerPrefsRepository)this).Set<Dictionary<int, int[]>>(BicycleStoreItemDictionaryKey, bicycleStoreItemDictionary);
                break;
            case StoreItemType.Avatar:
                var avatarStoreItemDictionary = AvatarStoreItemDictionary ?? new Dictionary<int, int[]>();
                avatarStoreItemDictionary[userId] = notReadStoreItemIds.ToArray();
                ((IPlayerPrefsRepository)this).Set<Dictionary<int, int[]>>(AvatarStoreItemDictionaryKey, avatarStoreItemDictionary);
                break;
            case StoreItemType.Helmet:
                var helmetStoreItemDictionary = HelmetStoreItemDictionary ?? new Dictionary<int, int[]>();
                helmetStoreItemDictionary[userId] = notReadStoreItemIds.ToArray();
                ((IPlayerPrefsRepository)this).Set<Dictionary<int, int[]>>(HelmetStoreItemDictionaryKey, helmetStoreItemDictionary);
                break;
        }
    }

    /// <summary>
    /// Only the reactive property is released here; PlayerPrefs data is left as is.
    /// </summary>
    public void Dispose()
    {
        m_newStoreItemReactiveProperty.Dispose();
    }
}
