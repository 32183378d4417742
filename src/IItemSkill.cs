using System;
using System.Threading;
using WELVOVEX;

/// <summary>
/// An item a rider uses in a race (boost, shield, slow-down, block view): loaded with its master
/// data, executed by the user, or received when another rider's use reaches this client.
/// </summary>
public interface IItemSkill
{
    void Load(MasterItem masterItem, MasterItemSkill masterItemSkill);

    UniTask Execute(ItemSkillResolver itemSkillResolver, Action<int> onUpdate, Action onComplete, CancellationTokenSource cts);

    UniTask Recevie(ItemSkillResolver itemSkillResolver, ItemSkillData itemUsedData, Action<int> onUpdate, Action onComplete, CancellationTokenSource cts);
}

/// <summary>
/// A skill whose state the other riders mirror: SyncItem re-sends it, Active and Deactive apply it.
/// </summary>
public interface IItemSyncable
{
    void Active();

    void Deactive();

    void SyncItem();
}

/// <summary>
/// Marks the skills that hit another rider.
/// </summary>
public interface IAttackable
{
}

/// <summary>
/// Base of the factories that build an IItemSkill for a MasterItemType.
/// </summary>
public abstract class ItemSkillFactory
{
}

/// <summary>
/// What an "item" room message reports about a use.
/// </summary>
public enum ItemAction
{
    None,
    Active,
    Hit,
    Sync,
    Finish
}
