/*
 * Shows one chosen item in a slot. Select fills the slot with the item's master data, amount and
 * icon, and UnSelect clears all three. Pressing the slot's button flips isSelect and passes the
 * slot to the callback given to Init.
 */
using System;
using WELVOVEX;
using UnityEngine;
using UnityEngine.UI;

public class UIChooseItemSlot : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private Text amountText;
    [SerializeField] private Button unselectButton;

    private MasterItem m_masterItem;
    public MasterItem MasterItem => m_masterItem;

    public bool isSelect;

    private Action<UIChooseItemSlot> m_onClick;

    public void Init(Action<UIChooseItemSlot> onClick)
    {
        image.enabled = false;
        m_onClick = onClick;
        amountText.text = String.Empty;
        unselectButton.onClick.AddListener(OnItemClick);
    }

    private void OnItemClick()
    {
        // The flag flips before the callback runs, so the handler sees the new state.
        isSelect = !isSelect;
        m_onClick?.Invoke(this);
    }

    public void Select(ChooseSkillItemData chooseSkillItemData, Sprite icon)
    {
        isSelect = true;
        m_masterItem = chooseSkillItemData.masterItem;
        amountText.text = chooseSkillItemData.amount.ToString();
        image.enabled = true;
        image.sprite = icon;
    }

    public void UnSelect()
    {
        isSelect = false;
        // Resets the master item to its default value, so MasterItem is empty after clearing.
        m_masterItem = default;
        amountText.text = String.Empty;
        image.enabled = false;
    }
}
