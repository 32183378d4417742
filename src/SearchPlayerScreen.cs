/*
 * Lets the user search players by keyword and open one result's details. A search starts from the
 * button or the Enter key. It clears the old rows, awaits User.SearchPlayer and hands the scroll
 * one empty item per result. The scroll then calls CreateOneItem for each row and OnClickItem on a
 * tap; both index searchResult by row position, so that list must stay in step with the rows.
 * Disabling the screen restores the local player's avatar, bike and frame colour from the saved
 * garage data.
 */
using System.Collections.Generic;
using jp.co.galvivio.Application.RoomManagement;
using static Networking.Api;
using RuntimeDataSpace;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class SearchPlayerScreen : MonoBehaviour
{
    //UI
    [SerializeField] protected UIScrollBase scroll;
    [SerializeField] private InputField searchBox;
    [SerializeField] private Button btnSearch;
    [SerializeField] private GameObject NoneText;

    //data
    public List<UserInfo> searchResult;
    
    /// <summary>
    /// Found once in Awake, inactive objects included, and reused for every detail request.
    /// </summary>
    private GameObject playerDetailScreen;

    void Awake()
    {
        playerDetailScreen = FindObjectOfType<PlayerInformationController>(true).gameObject;
    }

    void Start()
    {
        scroll.OnClickOneItem = OnClickItem;
        scroll.OnCreateOneItem = CreateOneItem;
        btnSearch.onClick.AddListener(() => SearchForPlayer().Forget());
    }

    void Update()
    {
        // Runs every frame while enabled, so each Enter press starts another search.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            SearchForPlayer().Forget();
        }
    }

    private void OnEnable()
    {
        foreach (var character in scroll.ListItems)
        {
           // Rows are cast to UIItemListPlayer, so every row the scroll creates must be that type.
           Destroy(((UIItemListPlayer) character).gameObject);
        }

        scroll.ListItems.Clear();
        
        searchBox.text = string.Empty;
    }

    protected virtual void OnClickItem(int index)
    {
        UserInfo info = searchResult[index];
        OpenPlayerDetail(info.nickname, info.iconId, info.totalCalories, info.totalDistance, info.introduction, info.userId, info.point, info.pointRank, info.garage.useAvatarId, info.garage.useBicycleId, info.garage.bicycleFrameColor, info.gender);
    }

    protected virtual void CreateOneItem(UIScrollItemBase item)
    {
        UIItemListPlayer uiItem = (UIItemListPlayer) item;
        int i = uiItem.MyIndex;
        uiItem.SetupPlayer(searchResult[i].nickname, searchResult[i].iconId, searchResult[i].iconUrl);
    }

    protected virtual async UniTask SearchForPlayer()
    {
        foreach (var character in scroll.ListItems)
        {
            Destroy(((UIItemListPlayer) character).gameObject);
        }
        
        scroll.ListItems.Clear();
        
        string keyword = searchBox.text;

        // An empty box leaves searchResult and NoneText as the previous search left them, with no
        // rows shown.
        if (string.IsNullOrEmpty(keyword))
        {
            return;
        }

        searchResult = new List<UserInfo>();
        var result = await User.SearchPlayer(keyword);

        // A null reply is treated as no results, which shows NoneText.
        if (result != null)
        {
            searchResult = new List<UserInfo>(result);
        }
        else
        {
            searchResult = new List<UserInfo>();
        }
        
        NoneText.SetActive(searchResult.Count == 0);
        
        // The items carry no data; only their count matters. For example, three results give three
        // rows that CreateOneItem fills from searchResult[0], [1] and [2].
        List<ItemDataBase> items = new List<ItemDataBase>();
        foreach (var i in searchResult)
        {
            items.Add(new ItemDataBase());
        }
        
        scroll.Initialize(items);
    }

    public void OpenPlayerDetail(string otherNickname = null, int otherIconId = 0, float otherTotalCalories = 0.0f, float otherTotalDistance= 0.0f, string otherIntroduction = null, int otherUserId = 0,
        int otherPoint = 0, int otherPointRank = 0, int otherAvatarId = 0, int otherBicycleId = 0, string otherColor = null, int otherGender = 0)
    {
        playerDetailScreen.SetActive(true);
        playerDetailScreen.GetComponent<PlayerInformationController>().SetupData(false, otherNickname, otherIconId, otherTotalCalories, otherTotalDistance, otherIntroduction, otherUserId, 
        otherPoint, otherPointRank, otherAvatarId,otherBicycleId, otherColor, otherGender);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
    
    private void OnDisable() {
        Material avatarMat = AssetModels.Instance.GetCharacterAvatarAsset(RuntimeData.user.info.garage.useAvatarId).BodyMaterial;
        Material bikeMat = AssetModels.Instance.GetCharacterAvatarAsset(RuntimeData.user.info.garage.useBicycleId).BikeMaterial;

        // In NEARBY mode the scene's CustomPlayer is updated, otherwise the showroom model from
        // GameController.
        var player = RoomManager.mode == Define.ROOMTYPE.NEARBY ? FindObjectOfType<CustomPlayer>(true) : GameController.Instance.GetShowroomModel();
        player.SetupPlayer(avatarMat, bikeMat);
        string head = RuntimeData.user.info.garage.bicycleFrameColor;
        // The literals "string" and "a" skip recolouring. Any other value is read as an
        // invariant-culture float hue, so "0.5" gives HSV (0.5, 1, 1).
        if (string.Compare(RuntimeData.user.info.garage.bicycleFrameColor,"string")!=0 && string.Compare(RuntimeData.user.info.garage.bicycleFrameColor,"a")!=0 ){
            Color test = Color.HSVToRGB(float.Parse(head, System.Globalization.CultureInfo.InvariantCulture), 1, 1);
            player.ChangeBikeColor(test);
        }
    }
}
