using System;
using System.Collections.Generic;
using System.Linq;
using WELVOVEX;
using UnityEngine;
using Zenject;

/// <summary>
/// Keeps "new item" badge flags for the items the player owns (bicycles, avatars, helmets) in
/// PlayerPrefs, like StoreNewStatusRepository does for the store: one flag per item, one summary
/// flag and one seen-id list per category, and per-user copies of those lists.
/// </summary>
public class GarageNewStatusRepository : PlayerPrefsRepository, IReadOnlyGarageStatusRepository, IDisposable
{
    public bool HasBicycleNewGarageItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(HasNewKey(StoreItemType.Bicycle), false);
    public bool HasAvatarNewGarageItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(HasNewKey(StoreItemType.Avatar), false);
    public bool HasHelmetNewGarageItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(HasNewKey(StoreItemType.Helmet), false);

    private readonly ReactiveProperty<bool> m_newGarageItemReactiveProperty = new ReactiveProperty<bool>();
    public IReadOnlyReactiveProperty<bool> NewGarageItemReactiveProperty => m_newGarageItemReactiveProperty;

    private static readonly StoreItemType[] Types = { StoreItemType.Bicycle, StoreItemType.Avatar, StoreItemType.Helmet };

    [Inject]
    public GarageNewStatusRepository()
    {
    }

    // Example: Helmet gives "HasHelmetNewGarageItem", "HelmetGarageItemContainer" and
    // "HelmetGarageItemContainerList".
    private static string HasNewKey(StoreItemType type) => $"Has{type}NewGarageItem";
    private static string ContainerKey(StoreItemType type) => $"{type}GarageItemContainer";
    private static string DictionaryKey(StoreItemType type) => $"{type}GarageItemContainerList";
    private static string ConvertToKey(StoreItemType type, int itemId) => $"{type}GarageItemNewBadge{itemId}";

    /// <summary>
    /// Owned ids already seen by the active user.
    /// </summary>
    private int[] GetContainer(StoreItemType type) =>
        ((IReadOnlyPlayerPrefsRepository)this).Get<int[]>(ContainerKey(type), "[]") ?? new int[0];

    private void SetContainer(StoreItemType type, int[] ids) =>
        ((IPlayerPrefsRepository)this).Set<int[]>(ContainerKey(type), ids);

    private Dictionary<int, int[]> GetDictionary(StoreItemType type) =>
        ((IReadOnlyPlayerPrefsRepository)this).Get<Dictionary<int, int[]>>(DictionaryKey(type), "{}") ?? new Dictionary<int, int[]>();

    private static int UsedId(StoreItemType type)
    {
        var garage = RuntimeData.user.info.garage;
        switch (type)
        {
            case StoreItemType.Bicycle: return garage.useBicycleId;
            case StoreItemType.Avatar: return garage.useAvatarId;
            default: return garage.useHelmetId;
        }
    }

    private static int[] OwnedIds(StoreItemType type)
    {
        var garage = RuntimeData.user.info.garage;
        switch (type)
        {
            case StoreItemType.Bicycle: return garage.bicycleId ?? new int[0];
            case StoreItemType.Avatar: return garage.avatarId ?? new int[0];
            default: return garage.helmetId ?? new int[0];
        }
    }

    public bool Get(StoreItemType type, int itemId)
    {
        return ((IReadOnlyPlayerPrefsRepository)this).GetBool(ConvertToKey(type, itemId), false);
    }

    /// <summary>
    /// Setting true also raises the category flag; only ResetIfNeeded and DeleteData lower it.
    /// </summary>
    public void Set(StoreItemType type, int itemId, bool isNew)
    {
        ((IPlayerPrefsRepository)this).SetBool(ConvertToKey(type, itemId), isNew);
        if (isNew)
        {
            ((IPlayerPrefsRepository)this).SetBool(HasNewKey(type), true);
        }
    }

    /// <summary>
    /// Restores the user's seen lists when no active list is stored (after DeleteData).
    /// </summary>
    public void Load(int userId)
    {
        foreach (var type in Types)
        {
            if (!PlayerPrefs.HasKey(ContainerKey(type)) && GetDictionary(type).TryGetValue(userId, out var ids))
            {
                SetContainer(type, ids);
            }
        }
    }

    /// <summary>
    /// Marks owned items that are not in the seen list as new, except the one in use.
    /// </summary>
    public void CheckStatus()
    {
        foreach (var type in Types)
        {
            var usedId = UsedId(type);
            if (Get(type, usedId))
            {
                Set(type, usedId, false);
            }
            var seen = GetContainer(type);
            foreach (var id in OwnedIds(type))
            {
                if (!seen.Contains(id) && id != usedId)
                {
                    Set(type, id, true);
                }
            }
        }
        _ = HasNewGarageItem;
    }

    /// <summary>
    /// Reading this also updates the reactive property.
    /// </summary>
    public bool HasNewGarageItem
    {
        get
        {
            var result = HasBicycleNewGarageItem || HasAvatarNewGarageItem || HasHelmetNewGarageItem;
            m_newGarageItemReactiveProperty.Value = result;
            return result;
        }
    }

    /// <summary>
    /// Clears the category flag when none of the ids is still new, and stores the ids as seen.
    /// </summary>
    public void ResetIfNeeded(StoreItemType type, int[] itemIds)
    {
        itemIds = itemIds ?? new int[0];
        if (itemIds.All(x => !Get(type, x)))
        {
            ((IPlayerPrefsRepository)this).SetBool(HasNewKey(type), false);
        }
        SetContainer(type, itemIds);
    }

    /// <summary>
    /// Stores for this user the ids whose badge is not active.
    /// </summary>
    public void Save(int userId, StoreItemType type, int[] itemIds)
    {
        var dictionary = GetDictionary(type);
        dictionary[userId] = (itemIds ?? new int[0]).Where(x => !Get(type, x)).ToArray();
        ((IPlayerPrefsRepository)this).Set<Dictionary<int, int[]>>(DictionaryKey(type), dictionary);
    }

    /// <summary>
    /// Clears the active lists and category flags; per-user lists stay for Load.
    /// </summary>
    public void DeleteData()
    {
        foreach (var type in Types)
        {
            PlayerPrefs.DeleteKey(ContainerKey(type));
            PlayerPrefs.DeleteKey(HasNewKey(type));
        }
    }

    public void Dispose()
    {
        m_newGarageItemReactiveProperty.Dispose();
    }
}
