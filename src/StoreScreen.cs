/*
 * Runs an in-game store screen with five categories: bicycles, shirts (avatars), helmets, special
 * items and point packs. Start fetches the server store lists together and then wires each
 * category button to build its scroll list from those lists joined with master config. Clicking a
 * row selects it, previews it on the shared CustomPlayer model and updates the price and buy
 * button. Buying asks for confirmation, then calls the API and refreshes the user's points. Point
 * packs are paid through a web view that is polled until its URL reaches the success page. The
 * selected rows, the fetched lists and the payment CancellationTokenSource are fields shared by
 * these steps.
 */
using System;
using System.Linq;
using System.Threading;
using DG.Tweening;
using WELVOVEX;
using static Networking.Api;
using Networking;
using UI.Garage;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;
using Zenject;

public class StoreScreen : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Source for every point label. Its subscriber in Start rewrites all six labels at once, so
    /// setting Value after a purchase or a user-info refresh updates every panel.
    /// </summary>
    readonly ReactiveProperty<int> m_pointProperty = new ReactiveProperty<int>();
    public IReadOnlyReactiveProperty<int> PointProperty => m_pointProperty;

    [Inject] readonly ConfigDataManager m_configDataManager;
    [Inject] readonly StoreNewStatusRepository m_storeNewStatusRepository;
    [Inject] readonly GarageNewStatusRepository m_garageNewStatusRepository;

    /// <summary>
    /// Found in the scene at Start rather than injected. The Change*Visual methods, OnDisable and
    /// Dispose all act on it or on its parent.
    /// </summary>
    CustomPlayer m_customPlayer;

    [SerializeField] UIScrollBase m_frameBicycleScroll;
    [SerializeField] UIScrollBase m_avatarStoreScroll;
    [SerializeField] UIScrollBase m_helmetStoreScroll;
    [SerializeField] UIScrollBase m_specialItemStoreScroll;
    [SerializeField] UIScrollBase m_pointItemStoreScroll;

    [SerializeField] Button m_framButton;
    [SerializeField] Button m_shirtButton;
    [SerializeField] Button m_helmetButton;
    [SerializeField] Button m_itemButton;
    [SerializeField] Button m_pointStoreButton;
    [SerializeField] Button m_buyBicycleButton;
    [SerializeField] Button m_buyAvatarButton;
    [SerializeField] Button m_buyHelmetButton;
    [SerializeField] Button m_buyItemButton;
    [SerializeField] Button m_buyPointButton;
    // The main view with the category buttons.
    [SerializeField] GameObject m_mainStore;
    
    [SerializeField] Text m_pointTextInMain;
    [SerializeField] Text m_pointTextInBicycle;
    [SerializeField] Text m_pointTextInShirt;
    [SerializeField] Text m_pointTextInHelmet;
    [SerializeField] Text m_pointTextInSpecialItem;
    [SerializeField] Text m_pointTextInPointStore;

    [SerializeField] Text m_priceTextBuyBicycle;
    [SerializeField] Text m_priceTextBuyAvatar;
    [SerializeField] Text m_priceTextBuyHelmet;
    [SerializeField] Text m_priceTextBuySpecialItem;
    [SerializeField] Text m_priceTextBuyPointItem;

    /// <summary>
    /// The currently selected row of each scroll. Each is set by its click handler, or by
    /// OnCreatItem for the equipped item, and read by the Buy* confirm callbacks to get the id to
    /// buy.
    /// </summary>
    BicycleItemStore m_currentBicycleItemSelected;
    ShirtItemStore m_currentAvatarItemSelected;
    HelmetItemStore m_currentHelmetItemSelected;
    SpecialItemStore m_currentSpecialItemSelected;
    PointStoreItem m_currentPointStoreItemSelected;

    /// <summary>
    /// Server store lists filled by the Get*StoreList methods in Start. The tab buttons read them
    /// each time they are clicked.
    /// </summary>
    Bicycle[] m_bicycleStoreList;
    Avatar[] m_avatarStoreList;
    Helmet[] m_helmetStoreList;
    SpecialItem[] m_specialItemStoreList;
    [SerializeField] CanvasWebViewPrefab paymentCanvasWebViewPrefab;
    [SerializeField] GameObject btnClosePaymentWebView;
    [SerializeField] RawImage paymentCanvasWebView;
    [SerializeField] GameObject paymentLoading;

    /// <summary>
    /// Cancels the current payment wait. It is replaced for each point purchase and cancelled by
    /// ClosePayment.
    /// </summary>
    CancellationTokenSource cts;
    Quaternion playerInitialRotation;
    /// <summary>
    /// The parent transform of the CustomPlayer. Its rotation is captured once at Start so
    /// OnDisable can put the preview back.
    /// </summary>
    Transform previewModel;
    /// <summary>
    /// async void, so a failed fetch is not observed by the caller. All the store lists must arrive
    /// before any listener is added, so tab and buy buttons do nothing until the four fetches
    /// finish.
    /// </summary>
    private async void Start()
    {
        m_customPlayer = FindObjectOfType<CustomPlayer>();
        previewModel = m_customPlayer.transform.parent;
        playerInitialRotation = previewModel.rotation;

        m_pointProperty.Subscribe(value =>
        {
            // Points are formatted with N0, which gives group separators under the current culture
            // (for example 12345 shows as 12,345 in an English culture).
            m_pointTextInMain.text =
            m_pointTextInBicycle.text =
            m_pointTextInShirt.text =
            m_pointTextInHelmet.text =
            m_pointTextInSpecialItem.text =
            m_pointTextInPointStore.text = "ポイント: " + value.ToString("N0");
        }, true);
        m_pointProperty.Value = RuntimeData.user.info.point;

        // The four list requests run at the same time, and the method continues only when all of
        // them have completed.
        await UniTask.WhenAll(
            GetBicycleStoreList(),
            GetAvatarStoreList(),
            GetSpecialItemStoreList(),
            GetHelmetStoreList()
        );
        
        m_buyBicycleButton.onClick.AddListener(BuyBicycle);
        m_buyAvatarButton.onClick.AddListener(BuyAvatar);
        m_buyHelmetButton.onClick.AddListener(BuyHelmet);
        m_buyItemButton.onClick.AddListener(BuySpecialItem);
        m_buyPointButton.onClick.AddListener(BuyPointtem);
        
        m_frameBicycleScroll.OnClickOneScrollItem = OnClickBicycleItem;
        m_frameBicycleScroll.OnCreateOneItem = OnCreatItem;
        
        // Init bicycle
        m_framButton.onClick.AddListener(() => { m_frameBicycleScroll.Initialize(m_bicycleStoreList
            .Select(x => new StoreData<MasterStoreBicycle>(x, m_configDataManager.GetMasterBicycleStore(x.id)))
            .Where(x => x.config.IsValid && !x.config.IsHide)
            .OrderBy(x => x.price)
            .ThenBy(x => x.id).ToList<ItemDataBase>()); });

        // Init shirt
        m_avatarStoreScroll.OnClickOneScrollItem = OnClickAvartarItem;
        m_avatarStoreScroll.OnCreateOneItem = OnCreatItem;
        m_shirtButton.onClick.AddListener(() => { m_avatarStoreScroll.Initialize(m_avatarStoreList
            .Select(x => new StoreData<MasterStoreShirt>(x, m_configDataManager.GetMasterStoreShirt(x.id)))
            .Where(x => x.config.IsValid && !x.config.IsHide)
            .OrderBy(x => x.price)
            .ThenBy(x => x.id).ToList<ItemDataBase>()); });
        
        // Init helmet
        m_helmetStoreScroll.OnClickOneScrollItem = OnClickHelmetItem;
        m_helmetStoreScroll.OnCreateOneItem = OnCreatItem;
        // Helmets are filtered the same way as bicycles but sorted by id only, not by price.
        m_helmetButton.onClick.AddListener(() => { m_helmetStoreScroll.Initialize(m_helmetStoreList
            .Select(x => new StoreData<MasterStoreHelmet>(x, m_configDataManager.GetMasterStoreHelmet(x.id)))
            .Where(x => x.config.IsValid && !x.config.IsHide)
            .OrderBy(x => x.id).ToList<ItemDataBase>()); });
        
        // Init special item
        m_specialItemStoreScroll.OnClickOneScrollItem = OnClickSpecialItem;
        m_specialItemStoreScroll.OnCreateOneItem = OnCreatItem;
        // The buy button is hidden each time this tab opens and stays hidden until a row is
        // clicked, because no special item is preselected.
        m_itemButton.onClick.AddListener(() =>
        { 
            m_buyItemButton.gameObject.SetActive(false);
            // Items are filtered on their master entry's IsValid only. The master entry is looked
            // up twice, once to filter and once to build the StoreData.
            m_specialItemStoreScroll.Initialize(m_specialItemStoreList
                .Where(x => m_configDataManager.GetMasterItem(x.id).IsValid)
                .Select(x => new StoreData<MasterItem>(x, m_configDataManager.GetMasterItem(x.id)))
                .OrderBy(x => x.id).ToList<ItemDataBase>()); 
        });
        
        // Init point
        m_pointItemStoreScroll.OnClickOneScrollItem = OnClickPointStoreItem;
        m_pointItemStoreScroll.OnCreateOneItem = OnCreatItem;
        m_pointStoreButton.onClick.AddListener(() =>
        { 
            m_buyPointButton.gameObject.SetActive(false);
            // Point packs come from the local master container, not from a server list. Each pack
            // is wrapped with its id and master entry and sorted by id.
            m_pointItemStoreScroll.Initialize(m_configDataManager.masterStorePointContainer.DataList
                .Select(x => new StoreData<MasterStorePoint>(x.Id, m_configDataManager.GetMasterStorePoint(x.Id)))
                .OrderBy(x => x.id).ToList<ItemDataBase>()); 
        });
        
        // Only the helmet buy button is hidden here. The bicycle and shirt buttons are hidden when
        // the equipped row is created in OnCreatItem.
        m_buyHelmetButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes the new-item badges on the three cosmetic tab buttons each time the screen is
    /// shown. Each button needs a child named NewBadge.
    /// </summary>
    void OnEnable()
    {
        m_framButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasBicycleNewStoreItem);
        m_shirtButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasAvatarNewStoreItem);
        m_helmetButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasHelmetNewStoreItem);
    }

    /// <summary>
    /// Disposes the two injected repositories when this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        m_storeNewStatusRepository.Dispose();
        m_garageNewStatusRepository.Dispose();
    }

    void OnDisable()
    {
        // Undoes any rotation applied to the preview model while the screen was open.
        previewModel.rotation = playerInitialRotation;
    }

    /// <summary>
    /// Called once for each row a scroll creates. The row matching the equipped id is preselected
    /// and becomes the current selection, and its price is shown. Its buy button is hidden because
    /// that item is already in use. Every other cosmetic row gets its new flag from the repository.
    /// Special and point rows always start unselected.
    /// </summary>
    void OnCreatItem(UIScrollItemBase item)
    {
        if (item is BicycleItemStore bicycleItemStore)
        {
            var data = (StoreData<MasterStoreBicycle>)bicycleItemStore.CurrentData;
            if (data.config.Id == RuntimeData.user.info.garage.useBicycleId)
            {
                bicycleItemStore.Select();
                m_currentBicycleItemSelected = bicycleItemStore;
                m_priceTextBuyBicycle.text = data.config.Price.ToString("N0");
                // Uses a strict comparison, so with price 500 and 500 points this button is not
                // interactable. The click handlers use <= instead.
                m_buyBicycleButton.interactable = data.config.Price < RuntimeData.user.info.point;
                m_buyBicycleButton.GetComponentInChildren<Text>(true).color = data.config.Price < RuntimeData.user.info.point ? Color.white : Color.gray;
                m_buyBicycleButton.gameObject.SetActive(false);
            }
            else
            {
                bicycleItemStore.IsNew = m_storeNewStatusRepository.Get(StoreItemType.Bicycle, data.config.Id);
            } 
        }
        else if (item is ShirtItemStore shirtItemStore)
        {
            var data = (StoreData<MasterStoreShirt>)shirtItemStore.CurrentData;
            if (data.config.Id == RuntimeData.user.info.garage.useAvatarId)
            {
                shirtItemStore.Select();
                m_currentAvatarItemSelected = shirtItemStore;
                m_priceTextBuyAvatar.text = data.config.Price.ToString("N0");
                m_buyAvatarButton.interactable = data.config.Price < RuntimeData.user.info.point;
                m_buyAvatarButton.GetComponentInChildren<Text>(true).color = data.config.Price < RuntimeData.user.info.point ? Color.white : Color.gray;
                m_buyAvatarButton.gameObject.SetActive(false);
            }
            else
            {
                shirtItemStore.IsNew = m_storeNewStatusRepository.Get(StoreItemType.Avatar, data.config.Id);
            }
        }
        else if (item is HelmetItemStore helmetItemStore)
        {
            var data = (StoreData<MasterStoreHelmet>)helmetItemStore.CurrentData;
            if (data.config.Id == RuntimeData.user.info.garage.useHelmetId)
            {
                helmetItemStore.Select();
                m_currentHelmetItemSelected = helmetItemStore;
                m_priceTextBuyHelmet.text = data.config.Price.ToString("N0");
                m_buyHelmetButton.interactable = data.config.Price < RuntimeData.user.info.point;
                m_buyHelmetButton.GetComponentInChildren<Text>(true).color = data.config.Price < RuntimeData.user.info.point ? Color.white : Color.gray;
                m_buyHelmetButton.gameObject.SetActive(false);
            }
            else
            {
                helmetItemStore.IsNew = m_storeNewStatusRepository.Get(StoreItemType.Helmet, data.config.Id);
            }
        }
        else if (item is SpecialItemStore specialItem)
        {
            specialItem.UnSelect();
        }
        else if (item is PointStoreItem pointStoreItem)
        {
            pointStoreItem.UnSelect();
        }
    }

    /// <summary>
    /// Moves the selection to the clicked row and previews its material on the model. The buy
    /// button is enabled when price &lt;= points (500 against 500 enables it). The button is shown
    /// only if the id is not in the owned bicycle list. A new flag is cleared once and saved to the
    /// repository.
    /// </summary>
    private void OnClickBicycleItem(UIScrollItemBase item)
    {
        var bicycleItemStore = (BicycleItemStore)item;
        m_currentBicycleItemSelected?.UnSelect();
        bicycleItemStore.Select();
        m_currentBicycleItemSelected = bicycleItemStore;
        var data = (StoreData<MasterStoreBicycle>)bicycleItemStore.CurrentData;
        var bicycle = data.config;
        ChangeBicycleVisual(bicycle.Id);
        m_priceTextBuyBicycle.text = data.price.ToString("N0");
        m_buyBicycleButton.interactable = data.price <= RuntimeData.user.info.point;
        m_buyBicycleButton.gameObject.SetActive(!RuntimeData.user.info.garage.bicycleId.Contains(data.id));
        if (bicycleItemStore.IsNew)
        {
            bicycleItemStore.IsNew = false;
            m_storeNewStatusRepository.Set(StoreItemType.Bicycle, data.id, bicycleItemStore.IsNew);
        }
    }

    /// <summary>
    /// Same flow as the bicycle handler, for shirts, checked against the owned avatar ids.
    /// </summary>
    void OnClickAvartarItem(UIScrollItemBase item)
    {
        ShirtItemStore shirtItemStore = (ShirtItemStore)item;

        m_currentAvatarItemSelected?.UnSelect();
        shirtItemStore.Select();
        m_currentAvatarItemSelected = shirtItemStore;
        var data = (StoreData<MasterStoreShirt>)shirtItemStore.CurrentData;
        var avatar = data.config;
        ChangeAvatarVisual(avatar.Id);
        m_priceTextBuyAvatar.text = data.price.ToString("N0");
        m_buyAvatarButton.interactable = data.price <= RuntimeData.user.info.point;
        m_buyAvatarButton.gameObject.SetActive(!RuntimeData.user.info.garage.avatarId.Contains(data.id));
        if (shirtItemStore.IsNew)
        {
            shirtItemStore.IsNew = false;
            m_storeNewStatusRepository.Set(StoreItemType.Avatar, data.id, shirtItemStore.IsNew);
        }
    }

    /// <summary>
    /// Same flow as the bicycle handler, for helmets, checked against the owned helmet ids.
    /// </summary>
    void OnClickHelmetItem(UIScrollItemBase item)
    {
        HelmetItemStore helmetItemStore = (HelmetItemStore)item;
        m_currentHelmetItemSelected?.UnSelect();
        helmetItemStore.Select();
        m_currentHelmetItemSelected = helmetItemStore;
        var data = (StoreData<MasterStoreHelmet>)helmetItemStore.CurrentData;
        var helmet = data.config;
        ChangHelmetVisual(helmet.Id);
        m_priceTextBuyHelmet.text = data.price.ToString("N0");
        m_buyHelmetButton.interactable = data.price <= RuntimeData.user.info.point;
        m_buyHelmetButton.gameObject.SetActive(!RuntimeData.user.info.garage.helmetId.Contains(data.id));
        if (helmetItemStore.IsNew)
        {
            helmetItemStore.IsNew = false;
            m_storeNewStatusRepository.Set(StoreItemType.Helmet, data.id, helmetItemStore.IsNew);
        }
    }

    /// <summary>
    /// Special items have no ownership check, so the buy button is shown on the first click and
    /// then only its interactable state follows the point balance.
    /// </summary>
    void OnClickSpecialItem(UIScrollItemBase item)
    {
        SpecialItemStore specialItem = (SpecialItemStore)item;
        m_currentSpecialItemSelected?.UnSelect();
        specialItem.Select();
        m_currentSpecialItemSelected = specialItem;
        var data = (StoreData<MasterItem>)specialItem.CurrentData;
        m_priceTextBuySpecialItem.text = data.price.ToString("N0"); 
        if (!m_buyItemButton.gameObject.activeSelf)
        {
            m_buyItemButton.gameObject.SetActive(true);
        }
        m_buyItemButton.interactable = data.price <= RuntimeData.user.info.point;
    }
    
    /// <summary>
    /// A point pack is bought with money, not points. Its price gets a currency suffix and the buy
    /// button is always interactable.
    /// </summary>
    void OnClickPointStoreItem(UIScrollItemBase item)
    {
        PointStoreItem pointStoreItem = (PointStoreItem)item;
        m_currentPointStoreItemSelected?.UnSelect();
        pointStoreItem.Select();
        m_currentPointStoreItemSelected = pointStoreItem;
        var data = (StoreData<MasterStorePoint>)pointStoreItem.CurrentData;
        m_priceTextBuyPointItem.text = data.config.Price.ToString("N0") + "円"; 
        if (!m_buyPointButton.gameObject.activeSelf)
        {
            m_buyPointButton.gameObject.SetActive(true);
        }
        m_buyPointButton.interactable = true;
    }

    /// <summary>
    /// The id is passed as an asset index. Only the bike material is supplied, and null is passed
    /// for the body material.
    /// </summary>
    void ChangeBicycleVisual (int index)
    {
        var bikeMat = AssetModels.Instance.GetCharacterAvatarAsset(index).BikeMaterial; 
        m_customPlayer?.SetupPlayer (null, bikeMat, false, false, true);
    }

    /// <summary>
    /// Only the body material is supplied, and null is passed for the bike material.
    /// </summary>
    void ChangeAvatarVisual (int index)
    {
        var bodyMat = AssetModels.Instance.GetCharacterAvatarAsset(index).BodyMaterial;
        m_customPlayer?.SetupPlayer (bodyMat, null, false, false, true);
    }
    
    /// <summary>
    /// Helmets go through a separate setup call on the player.
    /// </summary>
    void ChangHelmetVisual (int index)
    {
        var helmet = AssetModels.Instance.GetCharacterAvatarAsset(index).HelmetMaterial;
        m_customPlayer?.SetupPlayerWithHelmet(helmet); 
    }

    /// <summary>
    /// Reloads user info from the server, then pushes the new point total into m_pointProperty so
    /// every label updates.
    /// </summary>
    async UniTask GetUserInfo()
    {
        await User.GetUserInfo();
        m_pointProperty.Value = RuntimeData.user.info.point;
    }

    /// <summary>
    /// Fetches one bicycle by id and only logs its price.
    /// </summary>
    async UniTask GetBicycleInfo(int id)
    {
        var bicy = await Customize.GetBicycleFromId(id);
        Debug.Log($"GetBicycleInfo {id}: {bicy.price}");
    }

    async UniTask GetAvatarInfo(int id)
    {
        var avatar = await Customize.GetAvatarFromId(id);
        Debug.Log($"GetAvatarInfo {id}: {avatar.price}");
    }

    /// <summary>
    /// Keeps only entries whose IsExpired is false. An expired item never reaches the bicycle tab.
    /// </summary>
    async UniTask GetBicycleStoreList()
    {
        var bicyles = await Store.GetBicycleStoreList();
        m_bicycleStoreList = bicyles;
        m_bicycleStoreList = m_bicycleStoreList.Where(x => x.IsExpired == false).ToArray();
    }

    async UniTask GetAvatarStoreList()
    {
        var avatars = await Store.GetAvatarStoreList();
        m_avatarStoreList = avatars;
        m_avatarStoreList = m_avatarStoreList.Where(x => x.IsExpired == false).ToArray();
    }
    
    async UniTask GetHelmetStoreList()
    {
        var helmets = await Store.GetHelmetStoreList();
        m_helmetStoreList = helmets;
        m_helmetStoreList = m_helmetStoreList.Where(x => x.IsExpired == false).ToArray();
    }

    /// <summary>
    /// Unlike the cosmetic lists, special items are stored without an expiry filter.
    /// </summary>
    async UniTask GetSpecialItemStoreList()
    {
        var items = await Store.GetSpecialItemStoreList();
        m_specialItemStoreList = items;
    }
    /// <summary>
    /// Opens a yes/no popup. On yes, it buys the id of the row selected at that moment,
    /// fire-and-forget.
    /// </summary>
    void BuyBicycle()
    {
        UIPopupYesNo.Open("この商品を購入することを確定しますか？", () =>
        {
            Debug.Log("Confirm Buy");
            BuyBicycle(((StoreData<MasterStoreBicycle>)m_currentBicycleItemSelected.CurrentData).id).Forget();
        })
            .SetTitle("商品の購入確認");
    }

    void BuyAvatar()
    {
        UIPopupYesNo.Open("この商品を購入することを確定しますか？", () =>
        {
            Debug.Log("Confirm Buy");
            BuyAvatar(((StoreData<MasterStoreShirt>)m_currentAvatarItemSelected.CurrentData).id).Forget();
        })
            .SetTitle("商品の購入確認");
    }

    void BuyHelmet()
    {
        UIPopupYesNo.Open("この商品を購入することを確定しますか？", () =>
        {
            Debug.Log("Confirm Buy");
            BuyHelmet(((StoreData<MasterStoreHelmet>)m_currentHelmetItemSelected.CurrentData).id).Forget();
        })
            .SetTitle("商品の購入確認");
    }

    void BuySpecialItem()
    {
        UIPopupYesNo.Open("この商品を購入することを確定しますか？", () =>
        {
            Debug.Log("Confirm Buy");
            BuySpecialItem(((StoreData<MasterItem>)m_currentSpecialItemSelected.CurrentData).id).Forget();
        })
            .SetTitle("商品の購入確認");
    }
    
    /// <summary>
    /// The confirm callback starts the payment flow for the selected pack, not an immediate points
    /// purchase.
    /// </summary>
    void BuyPointtem()
    {
        UIPopupYesNo.Open("この商品を購入することを確定しますか？", () =>
        {
            Debug.Log("Confirm Buy");
            BuyPointItem(((StoreData<MasterStorePoint>)m_currentPointStoreItemSelected.CurrentData).id).Forget();
        })
            .SetTitle("商品の購入確認");
    }
    /// <summary>
    /// On success the buy button is hidden so the item cannot be bought twice, and points are
    /// refreshed without waiting. On failure the result is only logged, and the returned message is
    /// discarded.
    /// </summary>
    async UniTask BuyBicycle(int id)
    {
        var (result, message) = await Customize.BuyBicycle(new PutBuyBicycleRequest.PutObject()
        {
            Id = id,
        });

        if (result)
        {
            Debug.Log("Buy Bicycle Successfully");
            m_buyBicycleButton.gameObject.SetActive(false);
            GetUserInfo().Forget();
        }
        else
        {
            Debug.Log("Buy Bicycle Failed");
        }
    }

    async UniTask BuyAvatar(int id)
    {
        var (result, message) = await Customize.BuyAvatar(new PutBuyAvatarRequest.PutObject()
        {
            Id = id,
        });

        if (result)
        {
            Debug.Log("Buy Avatar Successfully");
            m_buyAvatarButton.gameObject.SetActive(false);
            GetUserInfo().Forget();
        }
        else
        {
            Debug.Log("Buy Avatar Failed");
        }
    }
    
    async UniTask BuyHelmet(int id)
    {
        var (result, message) = await Customize.BuyHelmet(new PutBuyHelmetRequest.PutObject()
        {
            Id = id,
        });

        if (result)
        {
            Debug.Log("Buy Helmet Successfully");
            m_buyHelmetButton.gameObject.SetActive(false);
            GetUserInfo().Forget();
        }
        else
        {
            Debug.Log("Buy Helmet Failed");
        }
    }

    /// <summary>
    /// Buys a quantity of 1. Points are awaited before the row's quantity is updated, so the
    /// refresh finishes before UpdateQuantity runs.
    /// </summary>
    async UniTask BuySpecialItem(int id)
    {
        var (result, message) = await Customize.BuySpecialItem(new PutBuySpecialItemRequest.PutObject()
        {
            Id = id,
            quantity = 1
        });

        if (result)
        {
            Debug.Log("Buy special item successfully");
            await GetUserInfo();
            m_currentSpecialItemSelected.UpdateQuantity();
        }
        else
        {
            Debug.Log("Buy item Failed");
        }
    }
    /// <summary>
    /// The server returns a code that identifies this purchase. Any earlier payment wait is
    /// cancelled before a new token is made, so only the latest web view session can finish.
    /// </summary>
    async UniTask BuyPointItem(int id)
    {
        var (result, code) = await Store.BuyPoint(new PostBuyPointRequest.PostObject()
        {
            Id = id,
        });

        if (result)
        {
            Debug.Log("Code: " + code);
            if (cts != null)
            {
                cts.Cancel();
            }
            cts = new CancellationTokenSource();
            // The payment page URL is built from the configured domain, the user's access token
            // and the returned code.
            OpenPaymentUrl(Api.Config.Domain + "api/transaction/payment?access_token=" + RuntimeData.user.AccessToken + "&code=" + code, cts.Token).Forget();
        }
        else
        {
            Debug.Log("Buy point Failed");
        }
    }
    
    /// <summary>
    /// True once the web view has navigated to a URL containing the domain's transaction success
    /// path. OpenPaymentUrl polls it.
    /// </summary>
    bool IsPaymentSuccess => paymentCanvasWebViewPrefab.WebView.Url.Contains(Api.Config.Domain + "api/transaction/success");
    
    /// <summary>
    /// Shows a loading indicator until the payment page first loads, then shows the web view and
    /// its close button. It then checks IsPaymentSuccess once per Update until it becomes true or
    /// the token is cancelled. Cancellation by ClosePayment or a new purchase ends the wait with an
    /// OperationCanceledException, so the success steps are skipped. On success, points are
    /// reloaded, a popup reports the pack's point amount and the view is closed.
    /// </summary>
    protected virtual async UniTask OpenPaymentUrl(string url, CancellationToken cancellationToken)
    {
        paymentLoading.SetActive(true);
        await paymentCanvasWebViewPrefab.WaitUntilInitialized();

        // Removing before adding keeps exactly one handler attached when a payment is opened more
        // than once on the same web view.
        paymentCanvasWebViewPrefab.WebView.MessageEmitted -= OnPaymentMessageEmitted;
        paymentCanvasWebViewPrefab.WebView.MessageEmitted += OnPaymentMessageEmitted;
        paymentCanvasWebViewPrefab.WebView.LoadUrl(url);

        await paymentCanvasWebViewPrefab.WebView.WaitForNextPageLoadToFinish();
        
        btnClosePaymentWebView.SetActive(true);
        paymentCanvasWebView.enabled = true;
        paymentLoading.SetActive(false);
        
        await UniTask.WaitUntil(() => IsPaymentSuccess, PlayerLoopTiming.Update, cancellationToken);

        await this.GetUserInfo();
        var data = ((StoreData<MasterStorePoint>)m_currentPointStoreItemSelected.CurrentData);
        UIPopupManager.CreatePopup<UIPopupBase>($"決済に成功しました。\n[{data.config.Point}]ポイントを購入しました。")
            .SetTitle("ストア");
        this.ClosePayment();
    }

    /// <summary>
    /// Adapts the web view event to a plain string message.
    /// </summary>
    void OnPaymentMessageEmitted(object sender, EventArgs<string> eventArgs) => OnPaymentMessage(eventArgs.Value);
    
    private void OnPaymentMessage(string message)
    {
        Debug.Log("OnPaymentMessage: " + message);
        // The page sends JSON that is parsed into PaymentMessage. Only a type of "error" gets a
        // popup, and every other type is just logged.
        var payMess = JsonUtility.FromJson<PaymentMessage>(message);
        if (payMess.type == "error")
        {
            UIPopupManager.CreatePopup<UIPopupBase>(payMess.message)
                .SetTitle("ストア");
        }
    }
    
    /// <summary>
    /// Hides the web view and cancels the pending success wait. A wait that is still running then
    /// ends without a success popup.
    /// </summary>
    public void ClosePayment()
    {
        btnClosePaymentWebView.SetActive(false);
        paymentCanvasWebView.enabled = false;
        this.cts.Cancel();
    }

    /// <summary>
    /// Runs when the store is left. It resets the preview's local rotation and dresses the model
    /// back in the equipped bicycle, avatar and helmet. It then updates the new-item state and
    /// clears all selections.
    /// </summary>
    public void Dispose()
    {
        m_customPlayer.transform.parent.localRotation = Quaternion.identity;
        ChangeBicycleVisual(RuntimeData.user.info.garage.useBicycleId);
        ChangeAvatarVisual(RuntimeData.user.info.garage.useAvatarId);
        ChangHelmetVisual(RuntimeData.user.info.garage.useHelmetId);

        // The property is read and its value discarded, so only its getter runs here.
        _ = m_storeNewStatusRepository.HasNewStoreItem;
        m_garageNewStatusRepository.CheckStatus();

        Unselect();
    }

    /// <summary>
    /// Puts the equipped bicycle back on the model, lets the repository reset its bicycle entries
    /// against the current store ids, and refreshes the tab badge.
    /// </summary>
    public void RestoreBicycleVisual()
    {
        ChangeBicycleVisual(RuntimeData.user.info.garage.useBicycleId);
        
        m_storeNewStatusRepository.ResetIfNeeded(StoreItemType.Bicycle, RuntimeData.bicycleStores.Select(x => x.id));
        m_framButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasBicycleNewStoreItem);
    }

    public void RestoreAvatarVisual()
    {
        ChangeAvatarVisual(RuntimeData.user.info.garage.useAvatarId);

        m_storeNewStatusRepository.ResetIfNeeded(StoreItemType.Avatar, RuntimeData.avatarStores.Select(x => x.id));
        m_shirtButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasAvatarNewStoreItem);
    }

    public void RestoreHelmetVisual()
    {
        ChangHelmetVisual(RuntimeData.user.info.garage.useHelmetId);

        m_storeNewStatusRepository.ResetIfNeeded(StoreItemType.Helmet, RuntimeData.helmetStores.Select(x => x.id));
        m_helmetButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasHelmetNewStoreItem);
    }

    /// <summary>
    /// Unselects every tab and then restores helmet, bicycle and shirt visuals and badges, in that
    /// order.
    /// </summary>
    /// <summary>
    /// Brings back the main view while a category panel fades out.
    /// </summary>
    public void ShowMainStore()
    {
        StartCoroutine(FadeController.Instance.ScreenFadeIn(m_mainStore));
    }

    /// <summary>
    /// Null-conditional calls cover categories whose tab was never opened, which still have no
    /// selection.
    /// </summary>
    public void Unselect()
    {
        m_currentBicycleItemSelected?.UnSelect();
        m_currentAvatarItemSelected?.UnSelect();
        m_currentSpecialItemSelected?.UnSelect();
        m_currentPointStoreItemSelected?.UnSelect();
        m_currentHelmetItemSelected?.UnSelect();
        
        RestoreHelmetVisual();
        RestoreBicycleVisual();
        RestoreAvatarVisual();
    }

    /// <summary>
    /// Target type for JsonUtility. The public field names must match the JSON keys sent by the
    /// payment page.
    /// </summary>
    public class PaymentMessage
    {
        public string type;
        public string message;
    }
}
