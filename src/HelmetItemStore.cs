/*
 * Fills a store entry for a helmet: after the base setup, and only when btnClick is set, it starts
 * loading the item's sprite, and the result goes to OnComplete.
 */
using OniUI;
using UnityEngine;
using UnityEngine.UI;

public class HelmetItemStore : UIStoreItemBase
{
    public override void SetData(ItemDataBase data, int index)
    {
        base.SetData(data, index);

        if (btnClick)
        {
            var item = (StoreData<WELVOVEX.MasterStoreHelmet>)data;

            m_imageLoader = new SelectableAssetImageLoader
            {
                onComplete = OnComplete
            };
            m_imageLoader.Load<Sprite>(item.config.ImgPath);
        }
    }
}
