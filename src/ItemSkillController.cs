/*
 * Fills the UI item slots from the user's garage items that are in the current selection, loads
 * effect assets for every configured item skill, and handles slot clicks. A click goes through
 * UseItem, which asks the server to consume one item during a race and only then updates the count
 * and the slot and plays the skill.
 */
using System;
using UnityEngine;
using Zenject;
using System.Linq;
using AsyncOperationLoader;
using Networking;

public class ItemSkillController : MonoBehaviour, IDisposable
{
    [Inject]
    private readonly ConfigDataManager m_configDataManager;
    [Inject]
    private readonly ItemSkillResolver itemSkillResolver;
    [SerializeField]
    UIItemSkill[] uIItemSkills = new UIItemSkill[3];
    [SerializeField]
    private Transform m_effectPoolParent;

    public void Load()
    {
        if (RuntimeData.user.info.garage.items == null || RuntimeData.itemSelected == null)
            return;
        // Null entries are skipped; slot i receives the i-th matching item, and slots with no
        // match stay hidden after the loop below.
        var userItem = RuntimeData.user.info.garage.items.Where(x => x != null && RuntimeData.itemSelected.Contains(x.id)).ToArray();
        foreach (var i in uIItemSkills)
            i.gameObject.SetActive(false);
        for (var i = 0; i < userItem.Length; i++)
        {
            var item = m_configDataManager.GetMasterItem(userItem[i].id);
            var skill = m_configDataManager.GetMasterItemSkill(item.ItemSkillId);
            uIItemSkills[i].Load(item, skill, itemSkillResolver, userItem[i].quantity, OnItemClick);
            uIItemSkills[i].gameObject.SetActive(true);
        }
        // Effect paths come from all item skills, not just the selected ones, so effects for
        // received items are pooled too.
        string[] effectPaths = m_configDataManager.masterItemSkillContainer.DataList.Select(x => x.EffectPath).ToArray();
        itemSkillResolver.Load(m_effectPoolParent, effectPaths);
    }
    public void LoadAll() {
        string[] effectPaths = m_configDataManager.masterItemSkillContainer.DataList.Select(x => x.EffectPath).ToArray();
        itemSkillResolver.Load(m_effectPoolParent, effectPaths);
    }

    private void OnItemClick(UIItemSkill item)
    {
        Debug.Log(item.MasterItem.Name);
        if (item.CanUse)
            UseItem(item);
    }

    private async void UseItem(UIItemSkill item)
    {
        // Blocks repeat clicks while the server call is pending.
        item.CanUse = false;
        var userItem = RuntimeData.user.info.garage.items.FirstOrDefault(x => x.id == item.MasterItem.Id);
        // The server is called only while racing and with stock left; otherwise the slot is simply
        // re-enabled below.
        if (userItem.quantity > 0 && GameController.Instance.IsRacing)
        {
            var (isSuccess, message) = await Networking.Api.Customize.UseSpecialItem(new PutUseItemRequest.PutObject { Id = userItem.id });
            if (isSuccess)
            {
                // The local count changes only after the server confirms; at zero the slot is
                // disabled, and CanUse is still reset afterward.
                userItem.quantity -= 1;       
                item.UpdateUI(userItem.quantity);
                item.PlaySkill();
                if (userItem.quantity <= 0)
                    item.DisableItem();
            }            
        }            
        item.CanUse = true;
    }

    public void Dispose()
    {
    }
}
