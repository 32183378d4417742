/*
 * Runs a garage screen where the player browses owned bicycles, shirts, helmets and special items,
 * previews them on characters, and saves the chosen ones. Start finds the characters to repaint
 * and wires the button and scroll callbacks. Each time the screen is enabled, it fetches the store
 * lists into fields. Each category button then joins those lists with the owned ids in RuntimeData
 * and the master config to fill its scroll. Clicking a cell records it as the category's current
 * selection, repaints the characters and clears its "new" flag in the repository. Closing the
 * screen sends the current selections to the server and then requests the user info again.
 */
using System.Linq;
using UniRx.Async;
using WELVOVEX;
using static Networking.Api;
using RBLib.CoreMono;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

public class GarageScreen : MonoBehaviour
{
    /// <summary>
    /// Supplies master records by id; ids whose master record is not IsValid are left out of every
    /// scroll list.
    /// </summary>
    [Inject] private readonly ConfigDataManager m_configDataManager;
    /// <summary>
    /// Holds the per-item "new" flags that drive the NewBadge objects and cell IsNew values;
    /// OnDestroy disposes it, so this screen ends its use.
    /// </summary>
    [Inject] private readonly GarageNewStatusRepository m_garageNewStatusRepository;

    [SerializeField] private UIScrollBase m_frameBicycleScroll;

    [SerializeField] private UIScrollBase m_avatarStoreScroll;

    [SerializeField] private UIScrollBase m_helmetStoreScroll;

    [SerializeField] private UIScrollBase m_specialItemStoreScroll;

    [SerializeField] private Button m_framButton;
    [SerializeField] private Button m_shirtButton;

    [SerializeField] private Button m_helmetButton;

    [SerializeField] private Button m_itemButton;

    [SerializeField] private Button m_framButtonBack;
    [SerializeField] private Button m_shirtButtonBack;

    [SerializeField] private Button m_helmetButtonBack;

    [SerializeField] private Button m_itemButtonBack;

    [SerializeField] private Button m_backButton;

    /// <summary>
    /// Character in the live scene. Start fills it differently per scene, and it can stay null,
    /// which is why every repaint uses ?. on it.
    /// </summary>
    public CustomPlayer customPlayer;
    /// <summary>
    /// Set only outside HomeScene, from the CustomPlayer under modelShowRoom; in HomeScene it stays
    /// null unless assigned in the inspector.
    /// </summary>
    public CustomPlayer showRoomCustomPlayer;

    /// <summary>
    /// Highlighted bicycle cell. It is set by a click, or by OnCreatItem when a cell matches the
    /// in-use id. Its data id decides which cell is highlighted on rebuild and which id
    /// UpdateChanges sends.
    /// </summary>
    private BicycleItemStore m_currentBicycleItemSelected;
    [SerializeField] private GameObject modelShowRoom;

    /// <summary>
    /// -1 marks "no colour picked"; ChangeBicycleAndAvatar resets it to -1 after each save attempt.
    /// </summary>
    public float currentBikeColor = -1f;

    [SerializeField] private Button btnClose;

    [SerializeField] private Text descriptionText;

    [SerializeField] private ColorFade CF;

    private ShirtItemStore m_currentAvatarItemSelected;

    private HelmetItemStore m_currentHelmetItemSelected;
    /// <summary>
    /// Filled by OnEnable's requests and null until each response arrives; the Get*Store lookups
    /// treat null as "not found", so a category opened too early shows no items.
    /// </summary>
    private Bicycle[] m_bicycleStoreList;
    private Avatar[] m_avatarStoreList;
    private Helmet[] m_helmetStoreList;
    private SpecialItem[] m_specialItemStoreList;

    private void Start()
    {
        // HomeScene has a single CustomPlayer to repaint; other scenes take the local player's
        // model and the showroom model.
        if (SceneManager.GetActiveScene().name == "HomeScene") customPlayer = FindObjectOfType<CustomPlayer>();
        else
        {
            showRoomCustomPlayer = modelShowRoom.GetComponentInChildren<CustomPlayer>();
            // Uses the first BikePlayer reporting IsLocal; if none does, customPlayer stays null.
            foreach (var playerComponent in FindObjectsOfType<BikePlayer>())
                if (playerComponent.IsLocal)
                {
                    customPlayer = playerComponent.GetComponent<ModelPlayerComponent>().customPlayer;
                    break;
                }
        }

        // Going back from a category refreshes that category's badge against the current owned
        // ids.
        m_framButtonBack.onClick.AddListener(CheckNewStatusBicycle);
        m_shirtButtonBack.onClick.AddListener(CheckNewStatusAvatar);
        m_helmetButtonBack.onClick.AddListener(CheckNewStatusHelmet);
        m_backButton.onClick.AddListener(() =>
        {
            var hasNewBicycledItem = m_garageNewStatusRepository.HasNewGarageItem;

            Debug.LogError("m_backButton");
        });

        // Both scrolls share OnCreatItem, which tells the categories apart by the cell's runtime
        // type.
        m_frameBicycleScroll.OnClickOneScrollItem = OnClickBicycleItem;
        m_frameBicycleScroll.OnCreateOneItem = OnCreatItem;

        m_avatarStoreScroll.OnClickOneScrollItem = OnClickAvartarItem;
        m_avatarStoreScroll.OnCreateOneItem = OnCreatItem;

        m_framButton.onClick.AddListener(() =>
        {
            // An owned id is kept only if it has a valid master record and a store entry. Example:
            // owned [5,2,9] where 9 has no store entry gives cells for 2 and 5, ordered by config
            // Id.
            var listBicycle = RuntimeData.user.info.garage.bicycleId.Where(
                    x =>
                    {
                        var isValidBicycleId = m_configDataManager.GetMasterBicycleStore(x).IsValid;

                        var isValidBicycle = GetBicycleStore(x) != null;
                        return isValidBicycleId && isValidBicycle;
                    })
                .Select(x => new StoreData<MasterStoreBicycle>(GetBicycleStore(x), m_configDataManager.GetMasterBicycleStore(x)))
                .OrderBy(x => x.config.Id).ToList<ItemDataBase>();
            m_frameBicycleScroll.Initialize(listBicycle, null, 0f);
        });

        m_shirtButton.onClick.AddListener(() =>
        {
            // Same filter as bicycles, using shirt master records and the avatar store list.
            var listAvatarStore = RuntimeData.user.info.garage.avatarId.Where(
                    x =>
                    {
                        var isValidAvatarId = m_configDataManager.GetMasterStoreShirt(x).IsValid;

                        var isValidAvatarStore = GetAvatarStore(x) != null;
                        return isValidAvatarId && isValidAvatarStore;
                    })
                .Select(x => new StoreData<MasterStoreShirt>(GetAvatarStore(x), m_configDataManager.GetMasterStoreShirt(x)))
                .OrderBy(x => x.config.Id).ToList<ItemDataBase>();
            m_avatarStoreScroll.Initialize(listAvatarStore, null, 0f);
        });

        m_helmetStoreScroll.OnClickOneScrollItem = OnClickHelmetItem;
        m_helmetStoreScroll.OnCreateOneItem = OnCreatItem;

        m_helmetButton.onClick.AddListener(() =>
        {
            // Same filter again, using helmet master records and the helmet store list.
            var listHelmetStore = RuntimeData.user.info.garage.helmetId.Where(
                    x =>
                    {
                        var isValidHelmeId = m_configDataManager.GetMasterStoreHelmet(x).IsValid;

                        var isValidhelmetStore = GetHelmetStore(x) != null;
                        return isValidHelmeId && isValidhelmetStore;
                    })
                .Select(x => new StoreData<MasterStoreHelmet>(GetHelmetStore(x), m_configDataManager.GetMasterStoreHelmet(x)))
                .OrderBy(x => x.config.Id).ToList<ItemDataBase>();
            m_helmetStoreScroll.Initialize(listHelmetStore, null, 0f);
        });

        m_itemButton.onClick.AddListener(() =>
        {
            // In GameScene while IsUseItem is set, the item list is not shown. The item and main
            // back handlers are invoked first, and then the game's item selection view is opened.
            if (SceneManager.GetActiveScene().name == "GameScene" && GameController.Instance.IsUseItem)
            {
                m_itemButtonBack.onClick?.Invoke();
                m_backButton.onClick?.Invoke();
                GameController.Instance.OpenSelectItemView();
            }
            else
            {
                // Only items with quantity above zero are listed. Example: [{id 3, qty 0}, {id 1,
                // qty 2}] yields only id 1. FirstOrDefault gives a null store entry when
                // RuntimeData.specialItems lacks the id.
                var listMasterItem = RuntimeData.user.info.garage.items.Where(x => x.quantity > 0).Select(x => new StoreData<MasterItem>(RuntimeData.specialItems.FirstOrDefault(t => t.id == x.id), m_configDataManager.GetMasterItem(x.id))).OrderBy(x => x.id)
                    .ToList<ItemDataBase>();
                m_specialItemStoreScroll.Initialize(listMasterItem, null, 0f);
            }
        });

        // Closing is what commits the chosen bicycle, avatar and helmet.
        btnClose.onClick.AddListener(() => { UpdateChanges(); });

        // Shows the in-use bicycle's name and overview before any cell is clicked.
        GetBicycleInfo(RuntimeData.user.info.garage.useBicycleId).Forget();
    }

    /// <summary>
    /// Passes the owned bicycle ids to ResetIfNeeded, then sets the badge from the bicycle flag.
    /// </summary>
    public void CheckNewStatusBicycle()
    {
        m_garageNewStatusRepository.ResetIfNeeded(StoreItemType.Bicycle, RuntimeData.user.info.garage.bicycleId);
        // transform.Find needs a child named NewBadge; if it is missing, Find returns null and
        // .gameObject throws.
        m_framButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasBicycleNewGarageItem);

        var hasNewItem = m_garageNewStatusRepository.HasNewGarageItem;
    }

    public void CheckNewStatusAvatar()
    {
        m_garageNewStatusRepository.ResetIfNeeded(StoreItemType.Avatar, RuntimeData.user.info.garage.avatarId);
        m_shirtButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasAvatarNewGarageItem);

        var hasNewItem = m_garageNewStatusRepository.HasNewGarageItem;
    }

    public void CheckNewStatusHelmet()
    {
        m_garageNewStatusRepository.ResetIfNeeded(StoreItemType.Helmet, RuntimeData.user.info.garage.helmetId);
        m_helmetButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasHelmetNewGarageItem);
        
        var hasNewItem = m_garageNewStatusRepository.HasNewGarageItem;
    }

    /// <summary>
    /// Runs on every show, so the badges are re-read and all four store lists are requested again.
    /// The requests are not awaited, so the lists arrive after this returns.
    /// </summary>
    private void OnEnable()
    {
        m_framButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasBicycleNewGarageItem);
        m_shirtButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasAvatarNewGarageItem);
        m_helmetButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasHelmetNewGarageItem);
        
        GetBicycleStoreList().Forget();
        GetAvatarStoreList().Forget();
        GetHelmetStoreList().Forget();
        GetSpecialItemStoreList().Forget();
    }

    /// <summary>
    /// The injected repository is disposed together with this screen.
    /// </summary>
    private void OnDestroy()
    {
        m_garageNewStatusRepository.Dispose();
    }

    /// <summary>
    /// Linear search returning the first entry with a matching id, or null when the list has not
    /// loaded or holds no match; the two lookups below work the same way.
    /// </summary>
    Bicycle GetBicycleStore(int id)
    {
        if (m_bicycleStoreList != null)
            for (var i = 0; i < m_bicycleStoreList.Length; i++)
                if (m_bicycleStoreList[i].id == id)
                    return m_bicycleStoreList[i];

        return null;
    }

    Avatar GetAvatarStore(int id)
    {
        if (m_avatarStoreList != null)
            for (var i = 0; i < m_avatarStoreList.Length; i++)
                if (m_avatarStoreList[i].id == id)
                    return m_avatarStoreList[i];

        return null;
    }

    Helmet GetHelmetStore(int id)
    {
        if (m_helmetStoreList != null)
            for (var i = 0; i < m_helmetStoreList.Length; i++)
                if (m_helmetStoreList[i].id == id)
                    return m_helmetStoreList[i];

        return null;
    }

    /// <summary>
    /// Called for each cell a scroll creates. The cell is highlighted when its config Id equals the
    /// selected cell's data id, or the in-use id from the garage when nothing is selected. Example:
    /// useBicycleId 4 with no selection selects cell 4 and stores it; cell 7 is unselected and gets
    /// its IsNew flag from the repository. Only unselected cells have IsNew set here.
    /// </summary>
    void OnCreatItem(UIScrollItemBase item)
    {
        if (item is BicycleItemStore bicycleItemStore)
        {
            var bicycleConfig = ((StoreData<MasterStoreBicycle>)bicycleItemStore.CurrentData).config;

            var id = m_currentBicycleItemSelected == null
                ? RuntimeData.user.info.garage.useBicycleId
                : (m_currentBicycleItemSelected.CurrentData as StoreData<MasterStoreBicycle>).id;
            if (bicycleConfig.Id == id)
            {
                bicycleItemStore.Select();
                m_currentBicycleItemSelected = bicycleItemStore;
            }
            else
            {
                bicycleItemStore.UnSelect();
                bicycleItemStore.IsNew = m_garageNewStatusRepository.Get(StoreItemType.Bicycle, bicycleConfig.Id);
            }
        }
        else if (item is ShirtItemStore shirtItemStore)
        {
            // Shirts follow the bicycle rule, falling back to useAvatarId.
            var avatarConfig = ((StoreData<MasterStoreShirt>)shirtItemStore.CurrentData).config;

            var id = m_currentAvatarItemSelected == null
                ? RuntimeData.user.info.garage.useAvatarId
                : (m_currentAvatarItemSelected.CurrentData as StoreData<MasterStoreShirt>).id;
            if (avatarConfig.Id == id)
            {
                shirtItemStore.Select();
                m_currentAvatarItemSelected = shirtItemStore;
            }
            else
            {
                shirtItemStore.UnSelect();
                shirtItemStore.IsNew = m_garageNewStatusRepository.Get(StoreItemType.Avatar, avatarConfig.Id);
            }
        }
        else if (item is HelmetItemStore helmetItemStore)
        {
            // Helmets follow the same rule, falling back to useHelmetId.
            var helmetConfig = ((StoreData<MasterStoreHelmet>)helmetItemStore.CurrentData).config;

            var id = m_currentHelmetItemSelected == null
                ? RuntimeData.user.info.garage.useHelmetId
                : (m_currentHelmetItemSelected.CurrentData as StoreData<MasterStoreHelmet>).id;
            if (helmetConfig.Id == id)
            {
                helmetItemStore.Select();
                m_currentHelmetItemSelected = helmetItemStore;
            }
            else
            {
                helmetItemStore.UnSelect();
                helmetItemStore.IsNew = m_garageNewStatusRepository.Get(StoreItemType.Helmet, helmetConfig.Id);
            }
        }

    }

    /// <summary>
    /// Moves the highlight to the clicked cell, repaints the bicycle on both characters and loads
    /// its description text.
    /// </summary>
    private void OnClickBicycleItem(UIScrollItemBase item)
    {
        if (item is BicycleItemStore bicycleItemStore)
        {
            m_currentBicycleItemSelected?.UnSelect();
            bicycleItemStore.Select();
            m_currentBicycleItemSelected = bicycleItemStore;

            var storeBicycle = ((StoreData<MasterStoreBicycle>)bicycleItemStore.CurrentData);

            var bicycleConfig = storeBicycle.config;
            ChangeBicycleVisual(bicycleConfig.Id);

            GetBicycleInfo(storeBicycle.id).Forget();

            // The flag is written back only when it was set, so clicking a cell again makes no
            // repository write.
            if (bicycleItemStore.IsNew)
            {
                bicycleItemStore.IsNew = false;
                m_garageNewStatusRepository.Set(StoreItemType.Bicycle, storeBicycle.id, bicycleItemStore.IsNew);
            }

            CF.setDefault();
        }
    }

    /// <summary>
    /// Same sequence as bicycles, except that no description is fetched.
    /// </summary>
    private void OnClickAvartarItem(UIScrollItemBase item)
    {
        if (item is ShirtItemStore shirtItemStore)
        {
            m_currentAvatarItemSelected?.UnSelect();
            shirtItemStore.Select();
            m_currentAvatarItemSelected = shirtItemStore;

            var storeAvatar = (StoreData<MasterStoreShirt>)shirtItemStore.CurrentData;
            var avatarConfig = storeAvatar.config;
            ChangeAvatarVisual(avatarConfig.Id);

            if (shirtItemStore.IsNew)
            {
                shirtItemStore.IsNew = false;
                m_garageNewStatusRepository.Set(StoreItemType.Avatar, storeAvatar.id, shirtItemStore.IsNew);
            }
        }
    }

    /// <summary>
    /// Same sequence for helmets, repainting through SetupPlayerWithHelmet.
    /// </summary>
    private void OnClickHelmetItem(UIScrollItemBase item)
    {
        if (item is HelmetItemStore helmetItemStore)
        {
            m_currentHelmetItemSelected?.UnSelect();
            helmetItemStore.Select();
            m_currentHelmetItemSelected = helmetItemStore;

            var storeHelmet = (StoreData<MasterStoreHelmet>)helmetItemStore.CurrentData;
            var helmetConfig = storeHelmet.config;
            ChangeHelmetVisual(helmetConfig.Id);

            if (helmetItemStore.IsNew)
            {
                helmetItemStore.IsNew = false;
                m_garageNewStatusRepository.Set(StoreItemType.Helmet, storeHelmet.id, helmetItemStore.IsNew);
            }
        }
    }

    /// <summary>
    /// All three categories look up the same character avatar asset by config Id and take a
    /// different material from it. The other material slot is passed as null. Live and showroom
    /// characters differ only in the last argument.
    /// </summary>
    void ChangeBicycleVisual(int index)
    {
        var bicycleMaterial = AssetModels.Instance.GetCharacterAvatarAsset(index).BikeMaterial;
        customPlayer?.SetupPlayer(null, bicycleMaterial, false, false, true);
        showRoomCustomPlayer?.SetupPlayer(null, bicycleMaterial, false, false, false);
    }

    void ChangeAvatarVisual(int index)
    {
        var avatarMaterial = AssetModels.Instance.GetCharacterAvatarAsset(index).BodyMaterial;
        customPlayer?.SetupPlayer(avatarMaterial, null, false, false, true);
        showRoomCustomPlayer?.SetupPlayer(avatarMaterial, null, false, false, false);
    }

    void ChangeHelmetVisual(int index)
    {
        var helmetMaterial = AssetModels.Instance.GetCharacterAvatarAsset(index).HelmetMaterial;
        customPlayer?.SetupPlayerWithHelmet(helmetMaterial);
        showRoomCustomPlayer?.SetupPlayerWithHelmet(helmetMaterial);
    }

    /// <summary>
    /// Requests run one after another, each awaited. A failure is only logged, and the next
    /// category is still attempted. The bicycle request is sent whenever a bicycle cell is
    /// selected, while avatar and helmet are sent only when their id differs from the one in use.
    /// </summary>
    private async UniTask ChangeBicycleAndAvatar()
    {
        if (m_currentBicycleItemSelected != null)
        {
            var storeBicycle = m_currentBicycleItemSelected.CurrentData as StoreData<MasterStoreBicycle>;
            if (storeBicycle.id != RuntimeData.user.info.garage.useBicycleId)
            {
                // A currentBikeColor of -1 means no colour was picked, and the saved colour is sent
                // again so that it is kept.
                if ((await Customize.ChangeBicycle(new PutCustomizeBicycleRequest.PutObject
                    {
                        Id = storeBicycle.id,
                        FrameChangeState = 0, 
                        FrameColor = currentBikeColor == -1 ? RuntimeData.user.info.garage.bicycleFrameColor : currentBikeColor.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    })).Item1)
                    Debug.Log("Change Bicycle Successfully");
                else Debug.Log("Change Bicycle Failed");
            }
            else
            {
                // The colour float is formatted with the invariant culture, so 0.25 is sent as
                // "0.25" even under a locale that writes decimal commas.
                if ((await Customize.ChangeBicycle(new PutCustomizeBicycleRequest.PutObject
                    {
                        Id = storeBicycle.id,
                        FrameChangeState = 0, 
                        FrameColor = currentBikeColor == -1 ? RuntimeData.user.info.garage.bicycleFrameColor : currentBikeColor.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    })).Item1)
                    Debug.Log("Change Bicycle Successfully");
                else Debug.Log("Change Bicycle Failed");
            }
        }


        if (m_currentAvatarItemSelected != null)
        {
            var storeAvatar = m_currentAvatarItemSelected.CurrentData as StoreData<MasterStoreShirt>;
            if (storeAvatar.id != RuntimeData.user.info.garage.useAvatarId)
            {
                if ((await Customize.ChangeAvatar(new PutCustomizeAvatarRequest.PutObject
                    {
                        Id = storeAvatar.id
                    })).Item1)
                    Debug.Log("Change Avatar Successfully");
                else Debug.Log("Change Avatar Failed");
            }
        }

        if (m_currentHelmetItemSelected != null)
        {
            var storeHelmet = m_currentHelmetItemSelected.CurrentData as StoreData<MasterStoreHelmet>;
            if (storeHelmet.id != RuntimeData.user.info.garage.useHelmetId)
            {
                if ((await Customize.ChangeHelmet(new PutCustomizeHelmetRequest.PutObject
                    {
                        Id = storeHelmet.id,
                    })).Item1)
                    Debug.Log("Change Helmet Successfully");
                else Debug.Log("Change Helmet Failed");
            }
        }

        // Cleared after all requests so the next visit starts with no colour picked.
        currentBikeColor = -1f;
        
        // Requests the user info again without waiting for it.
        GetUserInfo().Forget();
    }

    private async UniTask GetUserInfo()
    {
        await User.GetUserInfo();
    }

    /// <summary>
    /// Uses Unity rich text: name "A" and overview "B" become "A", a line break, then "B" wrapped
    /// in a size 25 tag.
    /// </summary>
    private async UniTask GetBicycleInfo(int id)
    {
        var bicycle = await Customize.GetBicycleFromId(id);
        descriptionText.text = bicycle.name + "\n<size= 25>" + bicycle.overview + "</size>";
    }

    /// <summary>
    /// The save is started but not awaited. UnSelect only changes how the cells look; the fields
    /// keep their references, so the requests can still read them after their awaits.
    /// </summary>
    public void UpdateChanges()
    {
        ChangeBicycleAndAvatar().Forget();
        m_currentBicycleItemSelected?.UnSelect();
        m_currentAvatarItemSelected?.UnSelect();
        m_currentHelmetItemSelected?.UnSelect();
    }

    /// <summary>
    /// Stores the response and logs how many bicycles it holds; the avatar and helmet loaders below
    /// do the same.
    /// </summary>
    private async UniTask GetBicycleStoreList()
    {
        var response = await Store.GetBicycleStoreList();
        var temp = response;
        m_bicycleStoreList = temp;
        Debug.Log($"GetBicycleStoreList {m_bicycleStoreList.Length}");
    }

    private async UniTask GetAvatarStoreList()
    {
        var response = await Store.GetAvatarStoreList();
        var temp = response;
        m_avatarStoreList = temp;
        Debug.Log($"GetAvatarStoreList {m_avatarStoreList.Length}");
    }

    private async UniTask GetHelmetStoreList()
    {
        var response = await Store.GetHelmetStoreList();
        var temp = response;
        m_helmetStoreList = temp;
        Debug.Log($"GetHelmetStoreList {m_helmetStoreList.Length}");
    }

    /// <summary>
    /// Stores the special item list; nothing is logged for it.
    /// </summary>
    private async UniTask GetSpecialItemStoreList()
    {
        var response = await Store.GetSpecialItemStoreList();
        var temp = response;
        m_specialItemStoreList = temp;
    }
}
