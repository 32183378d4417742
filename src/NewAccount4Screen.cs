/*
 * Lets a new player pick a free bicycle or, when isChangeAvatar is set, a free avatar shirt, and
 * previews the pick on the CustomPlayer under parentModel. In bicycle mode, a hue slider built
 * from the colors table recolours the bike. Start fetches the store list from the API unless one
 * was supplied through SetBicycleStoreList or SetAvatarStoreList. It then drops hidden entries,
 * sorts by id, selects the first row and applies it. The selected row drives GetAvatarIndex, the
 * master config Id used to load materials, and GetStoreId, the store entry id. isChangeAvatar must
 * be set before Start, which branches on it once.
 */
using System;
using System.Linq;
using WELVOVEX;
using RBLib.ExtensionMethods;
using UI.Steppers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;

public class NewAccount4Screen : MonoBehaviour
{
    [SerializeField] private Transform parentModel;
    [SerializeField] private Color imageNomarl, imageHighlight;
    [SerializeField] private Slider slider_color;
    private Image img_handle;
    public bool isChangeAvatar = false;

    [SerializeField] private UIScrollBase m_storeScroll;
    [Inject] private readonly ConfigDataManager m_configDataManager;
    private UIStoreItemBase m_currentItemSelected;
    
    
    private float CurrentColor = 0;
    /// <summary>
    /// Set when the slider moves and cleared whenever a bike is applied, so GetBikeColor reports
    /// only a colour chosen after the last pick.
    /// </summary>
    private bool isColorChange = false;
    private bool isMale;

    private Bicycle[] m_bicycleStores;
    private Avatar[] m_avatarStores;
    
    /// <summary>
    /// Seven stops round the hue circle, red to red, with one pixel per stop in the slider
    /// background; hue 0 and hue 1 are both red, so the gradient matches the slider range.
    /// </summary>
    Color[] colors = new Color[]
    {
        new Color(1, 0, 0),
        new Color(1, 1, 0),
        new Color(0, 1, 0),
        new Color(0, 1, 1),
        new Color(0, 0, 1),
        new Color(1, 0, 1),
        new Color(1, 0, 0),
    };
    /// <summary>
    /// On the first enable this runs before Start, when nothing is selected yet, so only later
    /// enables reapply the selection.
    /// </summary>
    void OnEnable()
    {
        if (m_currentItemSelected != null)
        {
            SetAvatar(GetAvatarIndex());
        }
    }
    // Start is called before the first frame update
    async void Start()
    {
        // Start awaits a network request, so the list and the first selection appear only after
        // the response arrives.
        m_storeScroll.OnClickOneScrollItem = OnItemClick;
        if (!isChangeAvatar)
        {
            slider_color.onValueChanged.AddListener(OnColorSliderValueChanged);
            img_handle = slider_color.handleRect.GetComponent<Image>();
            img_handle.color = Color.red;
            Texture2D texTex = new Texture2D(colors.Length, 1);
            texTex.SetPixels(colors);
            texTex.Apply();

            slider_color.transform.Find("Background").GetComponent<Image>().sprite =
                Sprite.Create(texTex, new Rect(Vector2.zero, new Vector2(colors.Length, 1)), Vector2.one * .5f);
            // The fill is hidden so the whole gradient stays visible.
            slider_color.fillRect.GetComponent<Image>().enabled = false;
            // A list handed in beforehand skips the request.
            if (m_bicycleStores == null)
            {
                var task = Networking.Api.Store.GetFreeBicycleStoreList();
                var bicycleStores = await task;
                m_bicycleStores = bicycleStores;
            }

            // Entries whose master config is hidden are dropped, and the rest are ordered by store
            // id.
            m_storeScroll.Initialize(m_bicycleStores
                .Select(x => new StoreData<MasterStoreBicycle>(x, m_configDataManager.GetMasterBicycleStore(x.id)))
                .Where(x =>
                {
                    var y = x.config;
                    return !y.IsHide;
                })
                .OrderBy(x => x.id)
                .ToList<ItemDataBase>());
        }
        else
        {
            
            if (m_avatarStores == null)
            {
                var task = Networking.Api.Store.GetFreeAvatarStoreList();
                var avatarStores = await task;
                m_avatarStores = avatarStores;
            }
            
            m_storeScroll.Initialize(m_avatarStores
                .Select(x => new StoreData<MasterStoreShirt>(x, m_configDataManager.GetMasterStoreShirt(x.id)))
                .Where(x =>
                {
                    var y = x.config;
                    return !y.IsHide;
                })
                .OrderBy(x => x.id)
                .ToList<ItemDataBase>());

        }
        
        // After sorting, the lowest-id row is selected and previewed.
        m_currentItemSelected = m_storeScroll.ListItems[0] as UIStoreItemBase;
        m_currentItemSelected.Select();
        SetAvatar(GetAvatarIndex());
        
        
    }

    public void SetGender(bool IsMale)
    {
        isMale = IsMale;
    }

    public void SetBicycleStoreList(Bicycle[] bicycleStores)
    {
        m_bicycleStores = bicycleStores;
    }

    public void SetAvatarStoreList(Avatar[] avatarStores)
    {
        m_avatarStores = avatarStores;
    }

    private void OnColorSliderValueChanged(float _value)
    {
        // Full saturation and value, so only the hue changes; e.g. 0 gives red, 1/3 green and 0.5
        // cyan.
        Color newValue = Color.HSVToRGB(_value, 1, 1);
        img_handle.color = newValue;
        parentModel.gameObject.GetComponentInChildren<CustomPlayer>().ChangeBikeColor(newValue);
        CurrentColor = _value;
        isColorChange = true;
    }

    /// <summary>
    /// Avatar mode passes only the body material and bike mode only the bike material, each taken
    /// from the asset at the master Id.
    /// </summary>
    private void SetAvatar(int index)
    {
        Debug.Log($"IsMale = {isMale}");
        
        CustomPlayer cusP = parentModel.gameObject.GetComponentInChildren<CustomPlayer>();
        
        if (isChangeAvatar)
        {
            Material skinMat = AssetModels.Instance.GetCharacterAvatarAsset(index).BodyMaterial;
            cusP.SetupPlayer(skinMat, null, true, !isMale);
        }
        else
        {
            Material bikeMat = AssetModels.Instance.GetCharacterAvatarAsset(index).BikeMaterial;
            cusP.SetupPlayer(null, bikeMat, true, !isMale);
            isColorChange = false;
        }
        
    }

    /// <summary>
    /// Moves the selection back to the first row and reapplies the skin and/or bike, as the flags
    /// say; with both false it only moves the selection.
    /// </summary>
    public void setDefaultSkin(bool skin = false, bool bike = false)
    {
        m_currentItemSelected?.UnSelect();
        m_currentItemSelected = m_storeScroll.ListItems[0] as UIStoreItemBase;
        CustomPlayer cusP = parentModel.gameObject.GetComponentInChildren<CustomPlayer>();
        if (skin)
        {
            Material skinMat = AssetModels.Instance.GetCharacterAvatarAsset(GetAvatarIndex()).BodyMaterial;
            cusP.SetupPlayer(skinMat, null, true, !isMale);
        }

        if (bike)
        {
            Material bikeMat = AssetModels.Instance.GetCharacterAvatarAsset(GetAvatarIndex()).BikeMaterial;
            cusP.SetupPlayer(null, bikeMat, true, !isMale);
        }
        m_currentItemSelected?.Select();
    }
    private int GetAvatarIndex()
    {
        // If nothing is selected yet, the first row becomes the selection.
        var item = m_currentItemSelected ??= m_storeScroll.ListItems[0] as UIStoreItemBase;
        // The row type decides which config the data is cast to: a bicycle row reads
        // MasterStoreBicycle and any other row reads MasterStoreShirt.
        if (m_currentItemSelected is BicycleItemStore)
        {
            var cur = item.CurrentData as StoreData<MasterStoreBicycle>;
            var master = cur.config;
            return master.Id;
        }
        else
        {
            var cur = item.CurrentData as StoreData<MasterStoreShirt>;
            var master = cur.config;
            return master.Id;
        }
    }

    /// <summary>
    /// Returns the store entry's id, not the master config Id that GetAvatarIndex gives.
    /// </summary>
    public int GetStoreId()
    {
        var item = m_currentItemSelected ??= m_storeScroll.ListItems[0] as UIStoreItemBase;
        if (m_currentItemSelected is BicycleItemStore)
        {
            var cur = item.CurrentData as StoreData<MasterStoreBicycle>;
            return cur.id;
        }
        return (item.CurrentData as StoreData<MasterStoreShirt>).id;
    }

    public string GetBikeColor()
    {
        // Without a slider change since the last bike pick, the literal "string" is returned.
        if (!isColorChange)
            return "string";
        // InvariantCulture keeps a dot decimal separator, e.g. 0.25 becomes "0.25" even in comma
        // locales.
        return CurrentColor.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Unselects the previous row, selects the clicked one and previews it on the model.
    /// </summary>
    private void OnItemClick(UIScrollItemBase item)
    {
        m_currentItemSelected?.UnSelect();
        item.Select();
        m_currentItemSelected = item as UIStoreItemBase;
        SetAvatar(GetAvatarIndex());
        Debug.LogError("GetAvatarIndex: " + GetAvatarIndex());
    }
}
