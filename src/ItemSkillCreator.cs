/*
 * Maps each master item type to a new instance of its skill class, one per call, and returns null
 * for any type without a case, so callers must check the result.
 */
using WELVOVEX;
using UnityEngine;

public class ItemSkillCreator : ItemSkillFactory {
    public IItemSkill CreateItemSkill(MasterItemType masterItemType) {
        switch (masterItemType) {
            case MasterItemType.Boost:
                return new BoostItem();
            case MasterItemType.Shield:
                return new ShieldItem();
            case MasterItemType.SlowDown:
                return new SlowdownItem();
                 case MasterItemType.SlowDown1st:
                return new Slowdown1stItem();
            case MasterItemType.BlockView:
                return new BlockViewItem();
            default:
                return null;
        }
    }
}
