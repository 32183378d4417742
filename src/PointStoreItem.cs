/*
 * Fills a store entry for a point pack. SetData shows the price in yen and the point amount, then
 * loads the icon. UpdateQuantity later replaces the amount with the count of the same item held in
 * the user's garage.
 */
using OniUI;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class PointStoreItem : UIStoreItemBase
{
    [SerializeField]
    Text m_txtAmount;
    [SerializeField]
    Text m_txtPrice;

    public override void SetData(ItemDataBase data, int index)
    {
        base.SetData(data, index);

        if (btnClick)
        {
            var item = (StoreData<WELVOVEX.MasterStorePoint>)data;

            if (m_txtPrice != null)
                m_txtPrice.text = string.Format("{0}円", item.config.Price);

            m_txtAmount.text = item.config.Point.ToString();

            m_imageLoader = new SelectableAssetImageLoader
            {
                onComplete = OnComplete
            };
            m_imageLoader.Load<Sprite>(item.config.IconPath);
        }
    }

    public void UpdateQuantity()
    {
        StoreData<WELVOVEX.MasterStorePoint> data = (StoreData<WELVOVEX.MasterStorePoint>)CurrentData;
        // A missing garage list or a missing item both count as zero, so the label reads "x0".
        var userItem = RuntimeData.user.info.garage.items?.FirstOrDefault(x => x.id == data.id);

        m_txtAmount.text = string.Format("x{0}", userItem != null ? userItem.quantity : 0);
    }
}
