/*
 * A friend-mail row that shows the sender's nickname, the send date and a read marker. It
 * overrides no selection behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemListFriendMail : UIScrollItemBase
{
    [SerializeField] private Text     Nickname;
    [SerializeField] private Text     SendDate;
    [SerializeField] private Image    Icon;
    [SerializeField] private GameObject Checker;

    /// <summary>
    /// Leaves the icon unchanged, for callers that have no icon id.
    /// </summary>
    public void SetupMailFriend(string nickname, string sendDate, bool isReaded)
    {
        this.Nickname.text = nickname;
        this.SendDate.text = sendDate;
        this.Checker.SetActive(isReaded);
    }

    /// <summary>
    /// Same as the overload above, plus a built-in icon taken by index from UserIconList.
    /// </summary>
    public void SetupMailFriend(int iconid, string nickname, string sendDate, bool isReaded)
    {
        this.Icon.sprite = AssetModels.Instance.UserIconList[iconid];
        this.Nickname.text = nickname;
        this.SendDate.text = sendDate;
        this.Checker.SetActive(isReaded);
    }

}
