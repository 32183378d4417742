/// <summary>
/// What screens may read of the store's "new" badges.
/// </summary>
public interface IReadOnlyStoreStatusRepository
{
    bool HasNewStoreItem { get; }
    bool Get(StoreItemType type, int masterStoreItemId);
}

/// <summary>
/// What screens may read of the garage's "new" badges.
/// </summary>
public interface IReadOnlyGarageStatusRepository
{
    bool HasNewGarageItem { get; }
    bool Get(StoreItemType type, int itemId);
}

/// <summary>
/// What screens may read of the missions already seen.
/// </summary>
public interface IReadOnlyMissionStatusRepository
{
    bool IsSeen(int missionId);
}
