/*
 * Fills a store entry for a bicycle: after the base setup, and only when btnClick is set, it casts
 * the data to the bicycle store type, shows its name and starts loading its sprite.
 */
using OniUI;
using UnityEngine;
using UnityEngine.UI;

public class BicycleItemStore : UIStoreItemBase
{
    [SerializeField]
    Text m_txtName;

    public override void SetData(ItemDataBase data, int index)
    {
        base.SetData(data, index);

        if (btnClick)
        {
            var item = (StoreData<WELVOVEX.MasterStoreBicycle>)data;

            m_txtName.text = item.name;
            m_imageLoader = new SelectableAssetImageLoader
            {
                onComplete = OnComplete
            };
            m_imageLoader.Load<Sprite>(item.config.ImgPath);
        }
    }
}
