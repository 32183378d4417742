/*
 * Store list cell for master item entries. SetData fills the name and the optional price, shows
 * the owned quantity from the user's garage and starts loading the icon sprite. The base
 * OnComplete puts that sprite into the thumbnail. UpdateQuantity rereads the count for the current
 * data.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OniUI;

public class SpecialItemStore : UIStoreItemBase
{
    [SerializeField] private Text m_txtName;
    [SerializeField] private Text m_txtAmount;
    [SerializeField] private Text m_txtPrice;
    public override void SetData(ItemDataBase data, int index)
    {
        base.SetData(data, index);
        // data must be a StoreData<WELVOVEX.MasterItem>; with any other type the as-cast yields
        // null.
        if (btnClick)
        {
            StoreData<WELVOVEX.MasterItem> castData = data as StoreData<WELVOVEX.MasterItem>;
            m_txtName.text = castData.name;
            if (m_txtPrice != null) m_txtPrice.text = castData.price.ToString();
            // A null item list or no matching id both give 0, so the label reads "x0"; a match
            // with quantity 3 reads "x3".
            var quantity = RuntimeData.user.info.garage.items?.FirstOrDefault(x => x.id == castData.id)?.quantity ?? 0;
            m_txtAmount.text = $"x{quantity}";
            m_imageLoader = new SelectableAssetImageLoader() {
                onComplete = OnComplete
            };
            m_imageLoader.Load<Sprite>(castData.config.IconPath);
        }
    }
    public void UpdateQuantity()
    {
        StoreData<WELVOVEX.MasterItem> castData = CurrentData as StoreData<WELVOVEX.MasterItem>;
        var quantity = RuntimeData.user.info.garage.items?.FirstOrDefault(x => x.id == castData.id)?.quantity ?? 0;
        m_txtAmount.text = $"x{quantity}";
    }
}
