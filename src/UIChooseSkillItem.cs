/*
 * Scroll-list row for a skill item. SetData fills the name, description, amount and icon from a
 * ChooseSkillItemData. Select and UnSelect copy the base selection state into IsSelect and the
 * highlight object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChooseSkillItem : UIScrollItemBase
{
    [SerializeField] private UILoadAssetImage m_uILoadAssetImage;
    [SerializeField] private Text nameText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text m_amount;
    [SerializeField] private GameObject selectedObject;

    public Sprite IconSprite => m_uILoadAssetImage.image.sprite;
    public bool IsSelect;


    public override void SetData(ItemDataBase data, int index)
    {
        base.SetData(data, index);
        // Callers must pass a ChooseSkillItemData, because any other type makes data1 null.
        var data1 = data as ChooseSkillItemData;
        m_amount.text = data1.amount.ToString();
        nameText.text = $"{data1.masterItem.Name}";
        descriptionText.text = $"{data1.masterItem.Description}";
        m_uILoadAssetImage.Set(data1.masterItem.IconPath);
    }

    public override void Select()
    {
        base.Select();
        IsSelect = true;
        selectedObject.SetActive(true);
    }

    public override void UnSelect()
    {
        base.UnSelect();
        IsSelect = false;
        selectedObject.SetActive(false);
    }
}

/// <summary>
/// Pairs a master item with the number held. masterItem is readonly, while amount can be changed
/// after construction.
/// </summary>
public class ChooseSkillItemData : ItemDataBase
{
    public int amount;
    public readonly WELVOVEX.MasterItem masterItem;

    public ChooseSkillItemData(WELVOVEX.MasterItem masterItem, int amount)
    {
        this.masterItem = masterItem;
        this.amount = amount;
    }
}
