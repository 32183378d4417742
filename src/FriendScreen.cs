/*
 * Shows the player's friends in a scroll list, with the selected friend's name, PR text, icon and
 * garage avatar on a right panel, plus a red-dot count of unanswered friend invites. Start and
 * OnEnable each start unawaited fetches of friends and invites. GetListFriend fills friends, and
 * CreateData rebuilds the list items, which CreateOneItem fills by index from that same list.
 * Clicking an item highlights it and reskins the shared player model with that friend's avatar,
 * bike and frame colour; OnDisable restores the local user's own setup.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using Galvivio.UI.Home;
using Networking;
using static Networking.Api;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class FriendScreen : MonoBehaviour
{
    // Friend List

    [SerializeField]
    protected UIScrollBase friendList;

    // Right

    [SerializeField]
    private Text FriendName;

    [SerializeField]
    private Text FriendPR;

    [SerializeField]
    private Image FriendIcon;
    
    
    [SerializeField]
    private GameObject TxtCountFr;

    [SerializeField]
    private GameObject Right;

    [SerializeField]
    private GameObject TextHolder;
    
    /// <summary>
    /// Backing data for the scroll list: item index N shows friends[N], so this list must be
    /// replaced before CreateData rebuilds the items.
    /// </summary>
    public List<friend> friends = new List<friend>();


    /// <summary>
    /// Kept so the previously highlighted item can be unselected when another one is picked.
    /// </summary>
    protected UIScrollItemBase selectedLogo;

    // Start is called before the first frame update
    void Start()
    {
        // Set before any Initialize call so the list can fill its items and report clicks.
        friendList.OnCreateOneItem = CreateOneItem;
        friendList.OnClickOneItem = OnClickItem;

        // Clears any items already under the list before loading; each must be a UIItemListFriend
        // or the cast throws.
        foreach (var _item in friendList.ListItems)
        {
            Destroy(((UIItemListFriend)_item).gameObject);
        }

        friendList.ListItems.Clear();
        GetListFriend().Forget();
        UpdateFriendRequest().Forget();
    }

    void OnEnable()
    {
        // Refetches every time the screen is shown, so changes made while it was hidden appear.
        GetListFriend().Forget();
        UpdateFriendRequest().Forget();
    }

    protected virtual void CreateOneItem(UIScrollItemBase item)
    {
        UIItemListFriend _item = (UIItemListFriend) item;
        var index = _item.MyIndex;
        // MyIndex is the item's position in the data passed to Initialize, which CreateData builds
        // with one entry per friend.
        _item.SetupFriend(friends[index].nickname, friends[index].iconId);
    }

    protected virtual void OnClickItem(int index)
    {
        ShowFriendInfo(index);
        ChangeFriendAvatar(index);
    }

    private void ShowFriendInfo(int index)
    {
        FriendName.text = friends[index].nickname;
        FriendPR.text = friends[index].introduction;
        // iconId indexes the shared icon sprite list directly, so an id outside its range throws.
        FriendIcon.sprite = AssetModels.Instance.UserIconList[friends[index].iconId];
        if (selectedLogo != null)
            selectedLogo.UnSelect();
        // Relies on list items being in the same order as friends.
        selectedLogo = friendList.ListItems[index];
        selectedLogo.Select();
    }

    private void ChangeFriendAvatar(int index)
    {
        int _useAvatarId = friends[index].garage.useAvatarId;
        int _useBicycleId = friends[index].garage.useBicycleId;
        string _bicycleFrameColor = friends[index].garage.bicycleFrameColor;

        var _bodyMaterial = AssetModels.Instance.GetCharacterAvatarAsset(_useAvatarId).BodyMaterial;
        var _bikeMaterial = AssetModels.Instance.GetCharacterAvatarAsset(_useBicycleId).BikeMaterial;

        // In NEARBY rooms the scene's CustomPlayer is used, found even if inactive; otherwise the
        // GameController's showroom model.
        var _customPlayer = jp.co.galvivio.Application.RoomManagement.RoomManager.mode == jp.co.galvivio.Application.RoomManagement.Define.ROOMTYPE.NEARBY
            ? FindObjectOfType<CustomPlayer>(true)
            : SingletonMonoBehaviour<GameController>.Instance.GetShowroomModel();
        
        // The fourth argument is false only for gender 1; for example, gender 0 gives true.
        _customPlayer.SetupPlayer(
            _bodyMaterial,
            _bikeMaterial,
            true,
            friends[index].gender != 1,
            false
        );
        // A missing colour becomes "string", which the check below skips, so no recolouring
        // happens.
        if (string.IsNullOrEmpty(_bicycleFrameColor))
        {
            _bicycleFrameColor = "string";
        }

        // Any other value is read as a hue for HSVToRGB at full saturation and value, for example
        // "0.5" gives cyan (0,1,1). Invariant culture makes the parse ignore device locale, and
        // non-numeric text makes float.Parse throw.
        if (string.Compare(_bicycleFrameColor, "string") != 0 &&
            string.Compare(_bicycleFrameColor, "a") != 0)
        {
            var _color = Color.HSVToRGB(float.Parse(_bicycleFrameColor, CultureInfo.InvariantCulture), 1f, 1f);
            _customPlayer.ChangeBikeColor(_color);
        }
    }

    public virtual async UniTask GetListFriend()
    {
        // Stored in RuntimeData as well as copied locally; a null result leaves an empty list, so
        // the empty-state TextHolder shows instead of the right panel.
        RuntimeData.friends = await User.GetFriendInfo();
        if (RuntimeData.friends != null)
        {
            friends = new List<friend>(RuntimeData.friends);
            Debug.Log("Get friends succeed");
        }
        else
        {
            friends = new List<friend>();
        }
        
        Right.SetActive(friends.Count != 0);
        TextHolder.SetActive(friends.Count == 0);

        CreateData();
    }

    public virtual async UniTask UpdateFriendRequest()
    {
        // Invites and requests are fetched one after the other, but the count below uses only the
        // invite list.
        RuntimeData.friendInviteInfos = await User.GetFriendInvite();
        RuntimeData.friendRequestInfos = await User.GetFriendRequest();
        
        countUnresponce();
    }

    void countUnresponce()
    {
        int _count = 0;
        var currentFriendRequests = RuntimeData.friendInviteInfos;

        foreach (var fr in currentFriendRequests)
        {
            // Only invites with status 0 are counted.
            if (fr.status == 0)
                _count += 1;
        }

        bool _showRedDot = _count > 0;

        if (_showRedDot)
            TxtCountFr.GetComponentInChildren<Text>().text = _count < 100 ? _count.ToString():"+99";
        TxtCountFr.SetActive(_showRedDot);
        // The count also goes to the scene's TemplateScreen, including zero.
        FindObjectOfType<TemplateScreen>().updateFriend(_count);
    }

    void CreateData()
    {
        // Clear
        foreach (var _item in friendList.ListItems)
        {
            Destroy(((UIItemListFriend)_item).gameObject);
        }

        friendList.ListItems.Clear();
        Debug.Log("FriendInitData");
        
        // Placeholders only carry the item count; CreateOneItem pulls real data from friends by
        // index.
        List<ItemDataBase> _data = new List<ItemDataBase>();
        foreach (var item in friends)
        {
            _data.Add(new ItemDataBase());
        }
        friendList.Initialize(_data);
        // Preselects the first friend so the right panel and model match a list entry.
        if (friends.Count > 0)
        {
            ShowFriendInfo(0);
            ChangeFriendAvatar(0);
        }
    }

    public void OpenHome()
    {
        gameObject.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenHomeScreen(true);
    }

    public void OpenSearchFriend()
    {
        gameObject.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenSearchPlayerScreen(true);
    }
    public void OpenRequestFriendToOTher()
    {
        // Both buttons open the same screen and differ only in the second flag, true here and
        // false in OpenAcceptFriend.
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenRequestFriendScreen(true, true);
    }

    public void OpenAcceptFriend()
    {
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenRequestFriendScreen(true, false);
    }

    void OnDisable()
    {
        // Refreshes the red dot from the last fetched invites without a new request.
        countUnresponce();
        // Puts the local user's own avatar, bike and frame colour back on the shared player model,
        // replacing the friend preview.
        int _useAvatarId = RuntimeData.user.info.garage.useAvatarId;
        int _useBicycleId = RuntimeData.user.info.garage.useBicycleId;
        
        var _bodyMaterial = AssetModels.Instance.GetCharacterAvatarAsset(_useAvatarId).BodyMaterial;
        var _bikeMaterial = AssetModels.Instance.GetCharacterAvatarAsset(_useBicycleId).BikeMaterial;
        
        var _customPlayer = jp.co.galvivio.Application.RoomManagement.RoomManager.mode == jp.co.galvivio.Application.RoomManagement.Define.ROOMTYPE.NEARBY
            ? FindObjectOfType<CustomPlayer>(true)
            : SingletonMonoBehaviour<GameController>.Instance.GetShowroomModel();
        
        _customPlayer.SetupPlayer(
            _bodyMaterial,
            _bikeMaterial,
            false,
            false,
            false
        );
        
        var _bicycleFrameColor = RuntimeData.user.info.garage.bicycleFrameColor;
        
        // Same colour rules as ChangeFriendAvatar, with an empty value checked directly instead of
        // being remapped.
        if (!string.IsNullOrEmpty(_bicycleFrameColor) &&
            string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "string") != 0 &&
            string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "a") != 0)
        {
            Color _color = Color.HSVToRGB(float.Parse(_bicycleFrameColor, CultureInfo.InvariantCulture), 1f, 1f);
            _customPlayer.ChangeBikeColor(_color);
        }
    }
}
