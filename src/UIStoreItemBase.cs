/*
 * Base store list cell holding a thumbnail, a new badge and an image loader created by subclasses.
 * OnComplete is the loader callback; it passes the asset to OnSetAsset, which sets the thumbnail
 * only for a non-null Sprite. Select and UnSelect toggle the Image on the first child as a
 * highlight, and Lock and Unlock are empty hooks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OniUI;
using UniRx;

public class UIStoreItemBase : UIScrollItemBase
{
    [SerializeField] protected Image m_thumb;
    [SerializeField] protected GameObject m_newBadge;
    protected AssetImageLoaderBase m_imageLoader;
    public bool IsNew { get { return m_newBadge.activeSelf; } set { m_newBadge.SetActive(value); } }
    protected void OnComplete()
    {
        OnSetAsset(m_imageLoader.asset);
    }

    protected void OnSetAsset(Object originAsset)
    {
        if (originAsset == null)
            return;

        if (originAsset as Sprite && m_thumb != null)
        {
            m_thumb.sprite = originAsset as Sprite;
        }
    }

    public override void UnSelect() {
        base.UnSelect();
        // The cell's first child must carry an Image.
        this.transform.GetChild(0).GetComponent<Image>().enabled = false;
    }
    public override void Select() {
        base.Select();
        this.transform.GetChild(0).GetComponent<Image>().enabled = true;
    }

    public virtual void Lock() {
    }

    public virtual void Unlock() {
    }
}
