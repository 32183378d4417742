/*
 * Collects a nickname and an avatar, either a preset icon from a grid built from AssetModels'
 * UserIconList or an image chosen with the ImagePicker. Start shows the first preset. Picking a
 * preset clears the picker's pending path and the "AvaIconPath" preference, which sets
 * IsUploadAvatar to false, and GetIcon then returns that preset's index.
 */
using NArashok.Components;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class NewAccount3Screen : MonoBehaviour
{
    [SerializeField] private InputField inputNickname;
    [SerializeField] private Image imgLogo;
    [SerializeField] private Button browseImage;
    [SerializeField] private ImagePicker imgPicker;

    /// <summary>
    /// True while the picker holds a non-empty unsaved path.
    /// </summary>
    public bool IsUploadAvatar => !string.IsNullOrEmpty(imgPicker.filePathNotSave);

    [SerializeField] private UIScrollGrid scrollIcon;
    private UIScrollItem selectedIcon;

    /// <summary>
    /// Stays -1 until Start sets it to 0, so GetIcon called before Start returns -1.
    /// </summary>
    private int currentIndexSelect = -1;

    string filePath;

    [Inject] private readonly RemoteResourceResolver remoteResourceResolver;

    // Start is called before the first frame update
    void Start()
    {
        // This replaces the serialized reference, so the ImagePicker must sit on this same
        // GameObject.
        imgPicker = GetComponent<ImagePicker>();
        imgPicker.imgLogo = imgLogo;
        currentIndexSelect = 0;

        scrollIcon.OnClickOneItem = OnClickItem;
        scrollIcon.OnCreateOneItem = CreateOneItem;
        // Grid rows follow UserIconList order, so a row index is also an index into that list, as
        // OnClickItem relies on.
        scrollIcon.Initialize(AssetModels.Instance.UserIconList.Select(x => new ItemDataIcon(x)).ToList<ItemDataBase>());

        SetDataSprite(AssetModels.Instance.UserIconList[currentIndexSelect]);

        if (browseImage)
        {
            browseImage.onClick.AddListener(() =>
            {
                imgPicker.CallImagePicker();
            });
        }
    }
    private void CreateOneItem(UIScrollItemBase item)
    {
        ItemDataIcon rankData = item.CurrentData as ItemDataIcon;
        UIScrollItem userItem = item as UIScrollItem;
        if (userItem)
        {
            userItem.SetDataSprite(rankData.sprite);
        }
        Debug.Log(string.Format("Create One Item {0}", item));
    }

    private void OnClickItem(int index)
    {
        Debug.Log(string.Format("Click Item {0}", index));
        if (selectedIcon != null)
        {
            selectedIcon.UnSelect();
        }
        selectedIcon = scrollIcon.ListItems[index] as UIScrollItem;
        selectedIcon.Select();
        // The row index is kept as the icon id that GetIcon returns.
        currentIndexSelect = index;
        SetDataSprite(AssetModels.Instance.UserIconList[currentIndexSelect]);

        imgPicker.filePathNotSave = string.Empty;
        PlayerPrefs.SetString("AvaIconPath", "");

    }

    public void SetDataSprite(Sprite sp)
    {
        imgLogo.sprite = sp;
    }
    public string GetNickName()
    {
        return inputNickname.text;
    }

    public int GetIcon()
    {
        return currentIndexSelect;
    }

    /// <summary>
    /// Only the nickname is required; a name made only of spaces still passes.
    /// </summary>
    public bool CheckField()
    {
        if (inputNickname.text == "")
            return false;
        return true;
    }


}
