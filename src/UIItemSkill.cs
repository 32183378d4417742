/*
 * Button for using a skill item. Load wires the click callback, shows the stock and icon, and
 * builds the skill object for the item's type. PlaySkill runs that skill with a new cancellation
 * source, shows countdown ticks, and re-enables the button when it completes. UpdateUI refreshes
 * the stock count, and DisableItem greys out the button.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using WELVOVEX;

public class UIItemSkill : MonoBehaviour
{
    [SerializeField] private UILoadAssetImage m_uILoadAssetImage;
    [SerializeField] private Text m_amount;
    [SerializeField] private Text m_countdownTimer;
    [SerializeField] private Button m_activeButton;

    private MasterItem m_masterItem;
    public MasterItem MasterItem => m_masterItem;
    private IItemSkill m_itemSkill;
    private CancellationTokenSource m_itemSkillCancellationTokenSource;
    private ItemSkillResolver m_itemSkillResolver;

    public bool CanUse { get; set; } = false;

    public void Load(MasterItem masterItem, MasterItemSkill masterItemSkill, ItemSkillResolver itemSkillResolver,
        int amount, Action<UIItemSkill> onClick)
    {
        m_masterItem = masterItem;
        // Clears old listeners first, so reloading a reused button does not stack click handlers.
        m_activeButton.onClick.RemoveAllListeners();
        m_activeButton.onClick.AddListener(() => { onClick.Invoke(this); });
        m_amount.text = amount.ToString();
        m_countdownTimer.text = string.Empty;
        m_uILoadAssetImage.Set(masterItem.IconPath);
        m_activeButton.interactable = true;
        m_uILoadAssetImage.image.color = m_activeButton.colors.normalColor;
        m_itemSkillResolver = itemSkillResolver;
        CreateSkill(masterItemSkill);
        // CanUse is true even when amount is 0; a zero stock only disables the button.
        CanUse = true;
        if (amount == 0)
        {
            DisableItem();
        }
    }

    /// <summary>
    /// The implementation is chosen by ItemType. Load must run before PlaySkill, because
    /// m_itemSkill is only assigned here.
    /// </summary>
    private void CreateSkill(MasterItemSkill masterItemSkill)
    {
        ItemSkillCreator itemSkillCreator = new ItemSkillCreator();
        m_itemSkill = itemSkillCreator.CreateItemSkill(m_masterItem.ItemType);
        m_itemSkill.Load(m_masterItem, masterItemSkill);
    }

    public void PlaySkill()
    {
        // Single-use items lock the button until completion, while UseMany items stay clickable
        // during a run.
        if (!m_masterItem.UseMany)
            m_activeButton.interactable = false;

        // Each play gets a new source, and the field keeps only the latest one.
        m_itemSkillCancellationTokenSource = new CancellationTokenSource();
        m_itemSkill.Execute(m_itemSkillResolver, OnCountdownUpdate, OnComplete, m_itemSkillCancellationTokenSource);
    }

    private void OnCountdownUpdate(int count)
    {
        m_countdownTimer.text = MyUtils.ConvertSecoundToTime(count, true);
    }

    /// <summary>
    /// Completion re-enables the button and clears the countdown text.
    /// </summary>
    private void OnComplete()
    {
        m_activeButton.interactable = true;
        m_countdownTimer.text = string.Empty;
    }

    public void UpdateUI()
    {
        // If the garage has no entry with this item's id, FirstOrDefault returns null and the stock
        // shows as zero.
        m_amount.text = RuntimeData.user.info.garage.items.FirstOrDefault(x => x.id == m_masterItem.Id)?.quantity.ToString() ?? "0";
        Debug.Log($"UpdateUIItem: {m_masterItem.Name}");
    }

    public void UpdateUI(int amount)
    {
        m_amount.text = amount.ToString();
        Debug.Log($"UpdateUIItem: {m_masterItem.Name}");
    }

    public void DisableItem()
    {
        m_activeButton.interactable = false;
        m_uILoadAssetImage.image.color = m_activeButton.colors.disabledColor;
    }
}
