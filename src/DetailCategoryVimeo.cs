/*
 * Lists Vimeo videos in a scroll view, fetches their thumbnails, and lets the user filter by title
 * and toggle a sorted order. InitVimeo builds one placeholder item per video, starts ShowAllImage
 * without awaiting it, collects the item components and applies the first sort. The sort button
 * stays disabled until every active item's thumbnail request has finished. EventVideos and
 * VideoLink must be filled beforehand, indexed in step with the scroll items. Search and Sort both
 * act on the created items' GameObjects: search by activation, sort by sibling order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vimeo;
using Mapbox.Examples.Voxels;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using RBLib;
using UniRx.Async;

public class DetailCategoryVimeo : MonoBehaviour
{
    public UIScrollBase uIScroll;

    [SerializeField]
    InputField input;
    [SerializeField]
    Button search;
    [SerializeField]
    Button sort;

    [SerializeField]
    public Text keyS;
    [SerializeField]
    public Text VideoTitle;
    [SerializeField]
    public Text VideoDes;

    public List<VimeoVideo> EventVideos;
    public List<KeyValuePair<VimeoVideo, string>> VideoLink;
    public List<ItemListVimeo> listObjVimeo;
    /// <summary>
    /// True while the items are in the comparer's order; Sort flips it after each call.
    /// </summary>
    public bool isSort;
    /// <summary>
    /// Label text restored when the search key is cleared; only set when InitVimeo receives a
    /// non-null key.
    /// </summary>
    private string defaultKey;

    public LivestreamController live;

    void Start()
    {
        search.onClick.AddListener(SearchVimeo);
        sort.onClick.AddListener(Sort);
    }

    void Update()
    {
        // Return runs the same search as the button, so pressing it with an empty field shows
        // every item again.
        if (Input.GetKeyDown(KeyCode.Return))
            SearchVimeo();

    }
    public void InitVimeo(List<VimeoVideo> list, string defaultK = null)
    {
        // Reset so the Sort call at the end applies the comparer order rather than restoring
        // MyIndex order.
        isSort = false;
        sort.interactable = false;
        List<ItemDataBase> tmp = new List<ItemDataBase>();
        if (defaultK != null)
        {
            defaultKey = defaultK;
            keyS.text = defaultKey;
        }
        foreach(var l in list)
        {
            tmp.Add(new ItemDataBase());
        }
        uIScroll.Initialize(tmp, null);
        ShowAllImage().Forget();
        // Includes inactive children, so items hidden by an earlier search are still sorted.
        listObjVimeo = GetComponentsInChildren<ItemListVimeo>(true).ToList();
        Sort();
    }
    /// <summary>
    /// Runs up to its first await before InitVimeo continues. Requests are sent one after another,
    /// each awaited before the next, and an item that is inactive when its turn comes gets no
    /// thumbnail.
    /// </summary>
    public async UniTask ShowAllImage()
    {


        for (int i = 0; i < VideoLink.Count; i++)
        {
            if (uIScroll.ListItems[i].IsActive())
            {

                KeyValuePair<VimeoVideo, string> obj1 = VideoLink[i];
                UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(VideoLink[i].Value);
                await uwr.SendWebRequest();

                // Failed downloads are only logged; the item keeps whatever sprite it had.
                if (uwr.result == UnityWebRequest.Result.ConnectionError
                    || uwr.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogError("MediaUr: " + VideoLink[i].Value + " - " + uwr.error);
                }
                else
                {

                    var texture = ((DownloadHandlerTexture)uwr.downloadHandler).texture;
                    Sprite s = SpriteFromTexture2D(texture);
                    ((ItemListVimeo)uIScroll.ListItems[i]).imageThumbnail.sprite = s;
                    listDefaultObj.Add(s);

                }
            }
        }
        sort.interactable = true;
    }
    protected virtual void CreateOneDetailVimeoEventVideo(UIScrollItemBase item)
    {

        ItemListVimeo element = (ItemListVimeo)item;
        int index = element.MyIndex;
        element.SetupVimeoItem("", EventVideos[index].name);

    }

    protected virtual void ClickOneVimeoEventVideo(int index)
    {
        // Non-premium users get the purchase popup and nothing else.
        if (!RuntimeData.isPremium)
        {
            UnlockVideoFeature();
            return;
        }

        live.HideAllMenu();
        // Empty values and the literal text "null" leave the previous title or description on
        // screen.
        if (!string.IsNullOrEmpty(EventVideos[index].name) && string.Compare(EventVideos[index].name, "null") != 0)
        {
            VideoTitle.text = EventVideos[index].name;
        }
        if (!string.IsNullOrEmpty(EventVideos[index].description) && string.Compare(EventVideos[index].description, "null") != 0)
        {
            VideoDes.text = EventVideos[index].description;
        }
        Debug.Log(EventVideos[index].uri);
        live.OnClickVimeoCate(EventVideos[index].id);
    }

    /// <summary>
    /// Sprites made from downloaded thumbnails, in download order.
    /// </summary>
    List<Sprite> listDefaultObj = new List<Sprite>();

    Sprite SpriteFromTexture2D(Texture2D texture)
    {
        // Asks for a sixth of each side, e.g. 1920x1080 becomes 320x180. The sprite then uses the
        // texture's current size, a centred pivot and 100 pixels per unit.
        TextureScale.Bilinear(texture, texture.width / 6, texture.height / 6);
        return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
    }

    void SearchVimeo()
    {
        string tmp = input.text;
        // The field is cleared before searching, so the key lives on only in keyS.
        input.text = "";
        Search(tmp);
    }

    void Search(string key)
    {
        List<UIScrollItemBase> list = uIScroll.ListItems;
        // An empty key shows every item and restores the default label.
        if (key == "")
        {
            foreach (UIScrollItemBase item in list)
            {
                item.gameObject.SetActive(true);
            }
            keyS.text = defaultKey;
        }
        else
        {
            keyS.text = key;
            foreach (UIScrollItemBase item in list)
            {
                // Ordinal, case-sensitive substring match on the displayed title: "Ride" matches
                // "Night Ride" but not "night ride".
                if (!(item as ItemListVimeo).VideoTitle.text.Contains(key))
                {
                    item.gameObject.SetActive(false);
                }
                else
                {
                    item.gameObject.SetActive(true);
                }
            }
        }
    }

    public async void Sort()
    {
        // The first call orders items with the comparer (up false) and moves each to its sorted
        // sibling position. The next call puts each back at its MyIndex, and the two alternate.
        if(!isSort)
        {
            SortObjVimeo s = new SortObjVimeo();
            s.up = false;
            listObjVimeo.Sort(s);

            for (int i = 0; i < listObjVimeo.Count; i++)
            {
                listObjVimeo[i].transform.SetSiblingIndex(i);
            }
        }
        else
        {
            for (int i = 0; i < listObjVimeo.Count; i++)
            {
                listObjVimeo[i].transform.SetSiblingIndex(listObjVimeo[i].MyIndex);
            }
        }
        isSort = !isSort;
    }

    void UnlockVideoFeature()
    {
        // The yes button buys the first entry of RuntimeData.subscriptionPlans; the completion
        // callback does nothing.
        UIPopupYesNo popup = UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "サブスクリプション購入により、Live映像・全ての動画の閲覧および全てのコースのライドが可能となります。購入しますか？",
         () =>
         {
             SingletonMonoBehaviour<IAPManager>.Instance.BuySubscription(RuntimeData.subscriptionPlans[0], subscriptionId =>
             {
             });
         });
        popup.SetTitle("課金　¥ 1,000円/月（サブスク）");
    }

}
