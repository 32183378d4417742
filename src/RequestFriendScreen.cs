/*
 * Lists friend requests the player has sent, or invites the player has received, from the arrays
 * in RuntimeData, in one scroll view whose mode is picked by Open. Awake hooks the scroll's create
 * and click callbacks; Open sets the title and mode and rebuilds the items, and each item reads
 * its entry from RuntimeData by its index. Clicking an item fills the detail panel with a
 * formatted local timestamp. Received invites first load their mail to show the sender, and
 * pending ones (status 0) get Yes and No buttons that call the accept or deny API and return to
 * the friend screen on success.
 */
using Mirabo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;
using WorldTime;

public class RequestFriendScreen : MonoBehaviour
{

    [SerializeField]
    private Button btnYes;

    [SerializeField]
    private Button btnNo;

    [SerializeField]
    private Text titleScreen;

    [SerializeField]
    private GameObject requestDetail;

    [SerializeField]
    protected UIScrollBase scroll;

    [SerializeField]
    private Text textHolder;

    /// <summary>
    /// Set by Open; true shows sent requests from friendRequestInfos, false shows received invites
    /// from friendInviteInfos.
    /// </summary>
    private bool isRequestOtherPlayer;

    /// <summary>
    /// Holds the most recently loaded invite mail, which SetupFriendInvite reads for the sender
    /// name.
    /// </summary>
    private inviteInfo InviteMail;

    /// <summary>
    /// The scroll calls back into this screen to fill each item and to handle clicks on it.
    /// </summary>
    private void Awake()
    {
        scroll.OnClickOneItem = OnClickItem;
        scroll.OnCreateOneItem = CreateOneItem;
    }


    protected virtual void OnClickItem(int index)
    {
        if (isRequestOtherPlayer)
        {
            SetupFriendRequest(index);
        }
        else
        {
            SetupFriendInvite(index).Forget();
        }
    } 

    /// <summary>
    /// Builds the detail text from the player's and the friend's nicknames, and a title of local
    /// date and time with each part padded to two digits, so hour 7 becomes "07".
    /// </summary>
    private void SetupFriendRequest(int index)
    {
        string detail = "ニックネーム: " + RuntimeData.user.info.nickname+"\nフレンドのニックネーム: "+ RuntimeData.friendRequestInfos[index].user.nickname;

        System.DateTime dateTime = WorldTimeAPI.Instance.ParseDateTime(RuntimeData.friendRequestInfos[index].createdDate);
        dateTime = dateTime.ToLocalTime();
        string hour_time = (dateTime.Hour < 10) ? "0" + dateTime.Hour.ToString() : dateTime.Hour.ToString();
        string minute_time = (dateTime.Minute < 10) ? "0" + dateTime.Minute.ToString() : dateTime.Minute.ToString();
        string second_time = (dateTime.Second < 10) ? "0" + dateTime.Second.ToString() : dateTime.Second.ToString();

        string month_time = (dateTime.Month < 10) ? "0" + dateTime.Month.ToString() : dateTime.Month.ToString();
        string day_time = (dateTime.Day< 10) ? "0" + dateTime.Day.ToString() : dateTime.Day.ToString();
        string title = string.Format("{0}年{1}月{2}日 {3}:{4}:{5}", dateTime.Year, month_time, day_time, hour_time, minute_time, second_time);
    
        OpenDetailRequest(title, detail, string.Empty);
    }

    /// <summary>
    /// Waits for the invite mail first, because the detail text needs InviteMail.senderName.
    /// </summary>
    protected virtual async UniTask SetupFriendInvite(int index)
    {
        await GetMail(RuntimeData.friendInviteInfos[index].mailId);
        
        System.DateTime dateTime = WorldTimeAPI.Instance.ParseDateTime(RuntimeData.friendInviteInfos[index].createdDate);
        dateTime = dateTime.ToLocalTime();
        string hour_time = (dateTime.Hour < 10) ? "0" + dateTime.Hour.ToString() : dateTime.Hour.ToString();
        string minute_time = (dateTime.Minute < 10) ? "0" + dateTime.Minute.ToString() : dateTime.Minute.ToString();
        string second_time = (dateTime.Second < 10) ? "0" + dateTime.Second.ToString() : dateTime.Second.ToString();

        string month_time = (dateTime.Month < 10) ? "0" + dateTime.Month.ToString() : dateTime.Month.ToString();
        string day_time = (dateTime.Day < 10) ? "0" + dateTime.Day.ToString() : dateTime.Day.ToString();

        string title = string.Format("{0}年{1}月{2}日 {3}:{4}:{5}", dateTime.Year, month_time, day_time, hour_time, minute_time, second_time);

        OpenDetailRequest(title, string.Empty, "送信者：" + InviteMail.senderName);
        // Yes and No are shown only for an invite still at status 0; answered invites just show
        // the detail.
        btnNo.gameObject.SetActive(RuntimeData.friendInviteInfos[index].status == 0);
        btnYes.gameObject.SetActive(RuntimeData.friendInviteInfos[index].status == 0);
        if (RuntimeData.friendInviteInfos[index].status != 0) return;
        // Listeners are cleared before adding, so opening several invites one after another does
        // not stack old handlers that would answer an earlier index.
        btnNo.onClick.RemoveAllListeners();
        btnYes.onClick.RemoveAllListeners();
        btnNo.onClick.AddListener(() => sendRequestDeny(index).Forget());
        btnYes.onClick.AddListener(() => sendRequestAccept(index).Forget());
    }

    protected virtual async UniTask GetMail(int mailId)
    {
        var response = await Networking.Api.User.GetInviteMail(mailId); 
        InviteMail = response;
    }

    /// <summary>
    /// On a true reply hides this screen and opens the friend screen; on false nothing changes and
    /// the detail stays open.
    /// </summary>
    public virtual async UniTask sendRequestDeny(int index)
    {
        bool response = await Networking.Api.User.PutFriendDeny(new PutFriendDeny.PutObject()
        {
            ReceivedId = RuntimeData.friendInviteInfos[index].userId
        }); 
        if(response)
        {
            gameObject.SetActive(false);
            SingletonMonoBehaviour<ScreenManager>.Instance.OpenFriendScreen(true);
        }
    }

    public virtual async UniTask sendRequestAccept(int index)
    {
        bool response = await Networking.Api.User.PutFriendAccept(new PutFriendAccept.PutObject()
        {
            ReceivedId = RuntimeData.friendInviteInfos[index].userId
        });
        if (response)
        {
            gameObject.SetActive(false);
            SingletonMonoBehaviour<ScreenManager>.Instance.OpenFriendScreen(true);
        }
    }
    /// <summary>
    /// Fills one item from the RuntimeData entry at the item's index. A null createdDate shows as
    /// 0000年00月00日, and the last argument flags entries whose status is not 0.
    /// </summary>
    protected virtual void CreateOneItem(UIScrollItemBase item)
    {
        UIItemListFriendMail itemBase = (UIItemListFriendMail)item;
        int index = itemBase.MyIndex;
        string year;
        string month;
        string day;

        if (isRequestOtherPlayer)
        {
            year = "0000";
            month = "00";
            day = "00";
            if (RuntimeData.friendRequestInfos[index].createdDate != null)
            {
                var dateTime = WorldTimeAPI.Instance.ParseDateTime(RuntimeData.friendRequestInfos[index].createdDate);
                month = (dateTime.Month < 10) ? $"0{dateTime.Month.ToString()}" : dateTime.Month.ToString();
                day = (dateTime.Day < 10) ? $"0{dateTime.Day}" : dateTime.Day.ToString();
                year = dateTime.Year.ToString();
            }

            itemBase.SetupMailFriend(RuntimeData.friendRequestInfos[index].user.iconId, RuntimeData.friendRequestInfos[index].user.nickname,
                $"{year}年{month}月{day}日", RuntimeData.friendRequestInfos[index].status != 0);
        }
        else
        {
            year = "0000";
            month = "00";
            day = "00";
            if (RuntimeData.friendInviteInfos[index].createdDate != null)
            {
                var dateTime = WorldTimeAPI.Instance.ParseDateTime(RuntimeData.friendInviteInfos[index].createdDate);
                month = (dateTime.Month < 10) ? $"0{dateTime.Month.ToString()}" : dateTime.Month.ToString();
                day = (dateTime.Day < 10) ? $"0{dateTime.Day}" : dateTime.Day.ToString();
                year = dateTime.Year.ToString();
            }

            itemBase.SetupMailFriend(RuntimeData.friendInviteInfos[index].user.iconId, RuntimeData.friendInviteInfos[index].user.nickname,
                $"{year}年{month}月{day}日", RuntimeData.friendInviteInfos[index].status != 0);
        }
        
    }
    public void Open(bool isRequestToOtherPlayer)
    {
        titleScreen.text = isRequestToOtherPlayer ? ScreenName.REQUEST_FRIEND : ScreenName.ACCEPT_FRIEND;
        isRequestOtherPlayer = isRequestToOtherPlayer;
        CreateRequestData();
    }

    /// <summary>
    /// Destroys the existing item objects and clears the scroll's list before rebuilding, so
    /// reopening does not duplicate rows. One empty ItemDataBase is added per entry, since
    /// CreateOneItem reads the real data by index; the placeholder text shows only when the chosen
    /// array is empty.
    /// </summary>
    private void CreateRequestData()
    {
        foreach (var item in scroll.ListItems)
        {
            Destroy(((UIItemListFriendMail)item).gameObject);
        }

        scroll.ListItems.Clear();

        Debug.Log("InitRequestData");
        List<ItemDataBase> datas = new List<ItemDataBase>();
        if (isRequestOtherPlayer)
        {
            textHolder.text = "フレンド申請送信がありません。";
            textHolder.gameObject.SetActive(RuntimeData.friendRequestInfos.Length == 0);
            foreach (var item in RuntimeData.friendRequestInfos)
            {
                datas.Add(new ItemDataBase());
            }
            
        }
        else
        {
            textHolder.text = "フレンド申請受信がありません。";
            textHolder.gameObject.SetActive(RuntimeData.friendInviteInfos.Length == 0);
            foreach (var item in RuntimeData.friendInviteInfos)
            {
                datas.Add(new ItemDataBase());
            }
        }

        scroll.Initialize(datas);
    }

    /// <summary>
    /// The detail panel also gets the mode, so it can lay out sent and received entries
    /// differently.
    /// </summary>
    public void OpenDetailRequest(string title, string detail,string sender)
    {
        requestDetail.GetComponent<DetailRequestFriend>().SetupContents(title,detail, sender, isRequestOtherPlayer);
        requestDetail.SetActive(true);
    }

    public void OpenFriend()
    {
        gameObject.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenFriendScreen(true);
    }
}
