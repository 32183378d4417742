/*
 * Lets the player pick garage items into a fixed row of slots. The scroll lists each owned item
 * whose quantity is above zero. Clicking an unselected item marks it and fills the first free
 * slot, while clicking a selected item or a filled slot clears both sides. OnClose saves the ids
 * of the filled slots to RuntimeData.itemSelected, then reloads the ItemSkillController and hides
 * the screen.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class ChooseItemScreen : MonoBehaviour
{
    [SerializeField] private UIChooseItemSlot[] chooseItemSlot;

    [SerializeField] private UIScrollBase itemScroll;
    public ItemSkillController ItemSkillController => itemSkillController;

    [SerializeField] private ItemSkillController itemSkillController;
    [Inject] private readonly ConfigDataManager m_configDataManager;
    
    void Start()
    {
        foreach (var item in chooseItemSlot)
        {
            item.Init(OnSlotItemClick);
        }
        itemScroll.OnClickOneScrollItem = OnItemClick;
        itemScroll.OnCreateOneItem = OnCreatItem;
        if (RuntimeData.user.info.garage.items == null)
        {
            // A null item array becomes empty, so the query below still runs and the scroll simply
            // shows nothing.
            RuntimeData.user.info.garage.items = new UserItem[0];
        }
        itemScroll.Initialize(RuntimeData.user.info.garage.items.Where(x => x.quantity > 0).Select(x =>
            new ChooseSkillItemData(m_configDataManager.GetMasterItem(x.id), x.quantity)).ToList<ItemDataBase>(),null);
    }

    private void OnCreatItem(UIScrollItemBase item)
    {
        
    }

    private void OnItemClick(UIScrollItemBase item)
    {
        var itemSelect = item as UIChooseSkillItem;
        var skillData = itemSelect.CurrentData as ChooseSkillItemData;
        if (!itemSelect.IsSelect)
        {
            var slotSelect = chooseItemSlot.FirstOrDefault(x => x.isSelect == false);
            // With every slot already filled the click is ignored and the item stays unselected.
            if (slotSelect == null) return;
            itemSelect.Select();
            slotSelect.Select(skillData,itemSelect.IconSprite);
        }
        else
        {
            // Looks up the slot holding this item by master item id, skipping slots without a
            // valid item.
            var slotSelect = chooseItemSlot.FirstOrDefault(x => x.MasterItem.IsValid && x.MasterItem.Id == skillData.masterItem.Id);
            itemSelect.UnSelect();
            slotSelect.UnSelect();
        }
    }

    public void OnClose()
    {
        RuntimeData.itemSelected = chooseItemSlot.Where(x => x.isSelect).Select(x => x.MasterItem.Id).ToArray();
        itemSkillController.Load();
        gameObject.SetActive(false);
    }

    private void OnSlotItemClick(UIChooseItemSlot item)
    {
        // Clears the matching scroll item by master item id (an empty slot has none) as well as the
        // slot itself, so both sides stay in step.
        itemScroll.ListItems.FirstOrDefault(x => (x.CurrentData as ChooseSkillItemData).masterItem.Id == item.MasterItem.Id)?.UnSelect();
        item.UnSelect();
    }
}
