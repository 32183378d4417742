/*
 * Shows one category row of Vimeo videos in a scroll list and sends taps on its items to the
 * livestream controller. SetData wires the scroll callbacks and the More button, and builds one
 * placeholder item per entry of cateVimeoVideos. It then reorders the spawned ItemListVimeo
 * children. Each item's MyIndex is used directly as an index into cateVimeoVideos and
 * listThumbnail, so both lists must be filled in the same order before SetData runs. Users without
 * premium get a subscription popup instead of playback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vimeo;

public class CateVimeo : MonoBehaviour
{
    public string cate;
    public List<VimeoVideo> cateVimeoVideos = new List<VimeoVideo>();
    /// <summary>
    /// Thumbnail URLs, matched to cateVimeoVideos by position.
    /// </summary>
    public List<string> listThumbnail = new List<string>();
    public List<KeyValuePair<VimeoVideo, string>> pairCateVimeo = new List<KeyValuePair<VimeoVideo, string>>();
    public Button btnMore;
    [SerializeField] Text textTitle;
    [SerializeField] UIScrollBase scrollVimeo;
    public LivestreamController live;
    [SerializeField]List<ItemListVimeo> listObjVimeo = new List<ItemListVimeo>();
    public Text VideoTitle;
    public Text VideoDes;
    void Start()
    {
    }

    void Update()
    {
    }

    public void SetData(string title)
    {
        scrollVimeo.OnCreateOneItem = CreateOneVimeoEventVideo;
        scrollVimeo.OnClickOneItem = ClickOneVimeoEventVideo;
        btnMore.onClick.AddListener(() =>
        {
            live.detailVimeo.uIScroll.OnCreateOneItem = null;
            live.detailVimeo.uIScroll.OnClickOneItem = null;
            // The detail scroll is reached through live, so each More press points its callbacks
            // at this category's list before showing it. Detail items are built with an empty
            // thumbnail.
            live.detailVimeo.uIScroll.OnCreateOneItem = CreateOneDetailVimeoEventVideo;
            live.detailVimeo.uIScroll.OnClickOneItem = ClickOneVimeoEventVideo;
            live.ShowDetail(true,cateVimeoVideos,title,pairCateVimeo);
            return;
        });
        textTitle.text = title;
        // Only the number of entries matters here. Item content is filled later by the callbacks
        // from cateVimeoVideos via MyIndex.
        List<ItemDataBase> list = new List<ItemDataBase>();
        foreach(var item in cateVimeoVideos)
        {
            list.Add(new ItemDataBase());
        }
        scrollVimeo.HideAll();
        scrollVimeo.Initialize(list);
        listObjVimeo = transform.GetComponentsInChildren<ItemListVimeo>().ToList();
        // Sorts the spawned items with SortObjVimeo (with up set to false), then writes each
        // sorted position back as a sibling index so the layout shows that order.
        SortObjVimeo sort = new SortObjVimeo();
        sort.up = false;
        listObjVimeo.Sort(sort);
        for (int j = 0; j < listObjVimeo.Count; j++)
        {
            listObjVimeo[j].transform.SetSiblingIndex(j);
        }
    }

    protected virtual void CreateOneVimeoEventVideo(UIScrollItemBase item)
    {
        var _item = (ItemListVimeo)item;
        var index = _item.MyIndex;
        Debug.Log(string.Format("STT : {0}", index));
        _item.SetupVimeoItem(listThumbnail[index], cateVimeoVideos[index].name);
    }

    protected virtual void CreateOneDetailVimeoEventVideo(UIScrollItemBase item)
    {
        var _item = (ItemListVimeo)item;
        var index = _item.MyIndex;
        _item.SetupVimeoItem("", cateVimeoVideos[index].name);
    }

    protected virtual void ClickOneVimeoEventVideo(int index)
    {
        if (!RuntimeData.isPremium)
        {
            UnlockVideoFeature();
            return;
        }
        live.HideAllMenu();
        // An empty name or description, or the literal text "null", leaves the previous title or
        // description text in place.
        if (!string.IsNullOrEmpty(cateVimeoVideos[index].name) && string.Compare(cateVimeoVideos[index].name, "null") != 0)
        {
            VideoTitle.text = cateVimeoVideos[index].name;
        }
        if (!string.IsNullOrEmpty(cateVimeoVideos[index].description) && string.Compare(cateVimeoVideos[index].description, "null") != 0)
        {
            VideoDes.text = cateVimeoVideos[index].description;
        }
        Debug.Log(cateVimeoVideos[index].uri);
        live.OnClickVimeoCate(cateVimeoVideos[index].id);
    }
    private void UnlockVideoFeature()
    {
        // On "yes" this buys the first entry of RuntimeData.subscriptionPlans. The purchase
        // callback invokes btnMore's onClick, which opens this category's detail list.
        UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "サブスクリプション購入により、Live映像・全ての動画の閲覧および全てのコースのライドが可能となります。購入しますか？", () =>
       {
           SingletonMonoBehaviour<IAPManager>.Instance.BuySubscription(RuntimeData.subscriptionPlans[0],
                                                    subscriptionId =>
                                                    {
                                                        btnMore.onClick?.Invoke();
                                                    });
       }).SetTitle("課金　¥ 1,000円/月（サブスク）");
    }
}
