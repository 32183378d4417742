/*
 * Shows a paged mailbox of up to 30 mails per page and lets the player open mails, mark them read
 * and collect their point rewards. GetMail is the central step: it reloads the current page into
 * RuntimeData.mails and the local mails copy, reports the unread count to TemplateScreen, and then
 * CreateData rebuilds the pager and the scroll list. Opening an unread mail, receiving all, and
 * changing page each end by calling GetMail, so the list is refreshed from the server after every
 * action. page holds a mail offset that steps by 30, not a page number.
 */
using static Networking.Api;
using System.Collections.Generic;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class MailScreen : MonoBehaviour
{
    [SerializeField]
    protected UIScrollBase scroll;
    [SerializeField]
    private GameObject MailDetail;
    [SerializeField]
    private Text PageText;
    [SerializeField]
    private Button btnReceiveAll, Next, Prev;
    [SerializeField]
    private Text textNext, textPrev;
    [SerializeField]
    private Text NotiText;
    [SerializeField]
    private GameObject NotiPanel;
    [SerializeField]
    private GameObject loadScreen;
    /// <summary>
    /// Copy of the current page; scroll item indexes point into this list.
    /// </summary>
    public List<Mail> mails = new List<Mail>();
    public int totalMail;

    public int page = 0;

    // Start is called before the first frame update
    void Start()
    {
        scroll.OnClickOneItem = OnClickItem;
        scroll.OnCreateOneItem = CreateOneItem;
        btnReceiveAll.onClick.AddListener(() => readAllMain().Forget());
    }

    private void OnEnable()
    {
        GetMail().Forget();
    }

    /// <summary>
    /// Sends feedback for each unread mail and for each read mail with uncollected points; ReadOnly
    /// false marks a mail whose points are being collected. For example, two unclaimed mails worth
    /// 5 and 10 points add up to 15, which is shown for two seconds.
    /// </summary>
    public async virtual UniTask readAllMain()
    {
        loadScreen.SetActive(true);

        int point = 0;

        // sendMailFeedback replaces RuntimeData.mails, not mails, so this loop's list is not
        // changed while it runs.
        foreach (var mail in mails)
        {
            bool isReadOnly = true;
            if (mail.status == 0)
            {
                if (mail.point == 1)
                {
                    if (mail.pointReceiptStatus == 0)
                    {
                        point += mail.pointNumber;
                        isReadOnly = false;
                    }
                }
                else
                {
                    isReadOnly = true;
                }

                await sendMailFeedback(isReadOnly, mail.id);
            }
            else if (mail.point == 1 && mail.pointReceiptStatus == 0)
            {
                point += mail.pointNumber;
                isReadOnly = false;
                await sendMailFeedback(isReadOnly, mail.id);
            }
        }

        if (point > 0)
        {
            NotiText.text = $"{point}Pointが受け取りました";
            NotiPanel.SetActive(true);
            FindObjectOfType<TemplateScreen>().updateData();
            await UniTask.Delay(System.TimeSpan.FromMilliseconds(2000));
            NotiPanel.SetActive(false);
        }
        
        // The reload runs before the load screen is hidden, so the list shows the new statuses as
        // soon as it reappears.
        await GetMail();
       loadScreen.SetActive(false);
    }

    protected virtual void CreateOneItem(UIScrollItemBase item)
    {
        // The scroll is expected to create UIItemListMail items, and MyIndex indexes into mails.
        var item2 = (UIItemListMail)item;
        var index = item2.MyIndex;
        var time = DateTimeChecker(mails[index].emailDate);
        item2.SetupMail(mails[index].title, time, mails[index].status == 0 ? false : true);
    }

    /// <summary>
    /// Returns "HH:mm" for a mail dated today by WorldTimeAPI and "MM月DD日" otherwise. For example,
    /// 9:05 today gives "09:05", and 3 July gives "07月03日".
    /// </summary>
    private string DateTimeChecker(string date)
    {
        string date2 = null;
        var nowdate = WorldTimeAPI.Instance.GetCurrentDateTime();
        var mailtime = System.DateTime.Parse(date);
        // The times are removed so that the comparison below matches on the calendar day only.
        var date1 = new System.DateTime(nowdate.Year, nowdate.Month, nowdate.Day);
        var date3 = new System.DateTime(mailtime.Year, mailtime.Month, mailtime.Day);

        if (System.DateTime.Compare(date1, date3) == 0)
        {
            string str2, str3;
            str2 = mailtime.Hour >= 10 ? "" + mailtime.Hour : "0" + mailtime.Hour;
            str3 = mailtime.Minute < 10 ? "0" + mailtime.Minute : "" + mailtime.Minute;
            date2 = str2 + ":" + str3;
        }
        else
        {
            string mon, day;
            mon = mailtime.Month >= 10 ? "" + mailtime.Month : "0" + mailtime.Month;
            day = mailtime.Day < 10 ? "0" + mailtime.Day : "" + mailtime.Day;
            date2 = mon + "月" + day + "日";
        }
        return date2;
    }

    protected virtual void OnClickItem(int index)
    {
        MailDetail.GetComponent<MailDetailControl>().SetMailContent(mails[index].title, mails[index].senderName, mails[index].content, mails[index].id, mails[index].pointReceiptStatus == 0 ? false : true, page, mails[index].pointNumber);
        MailDetail.SetActive(true);

        // Only unread mails are marked read; readMail is not awaited, so the detail panel opens at
        // once.
        if (mails[index].status == 0)
        {
            readMail(mails[index].id).Forget();
        }
    }

    private async UniTask readMail(int mailid)
    {
        await sendMailFeedback(true, mailid);
        await GetMail();
    }

    /// <summary>
    /// index is the mail id. On success only RuntimeData.mails is refetched; mails changes when
    /// GetMail runs.
    /// </summary>
    protected async virtual UniTask sendMailFeedback(bool isReadOnly, int index)
    {
        var result = await User.PutMailInfo(new PutMailRequest.PutObject()
        {
            ReadOnly = isReadOnly,
        }, index);

        if (result)
        {
            RuntimeData.mails = await User.GetMailInfo(30, page);
        }
    }

    /// <summary>
    /// Moves forward only from a full page, so 30 mails at offset 0 give offset 30. Moves back only
    /// while the offset stays at zero or above.
    /// </summary>
    public void changepage(bool isFoward)
    {
        if (isFoward == true)
        {
            if (mails.Count < 30)
                return;
            page += 30;
        }
        else
        {
            if (page - 30 < 0)
                return;
            page -= 30;
        }
        GetMail().Forget();
    }

    public async virtual UniTask GetMail()
    {
        RuntimeData.mails = await User.GetMailInfo(30, page);

        totalMail = await User.GetNumberOfMail();

        // A null result gives an empty list and skips CountUnread, so TemplateScreen keeps its
        // earlier count.
        if (RuntimeData.mails == null)
            mails = new List<Mail>();
        else
        {
            mails = new List<Mail>(RuntimeData.mails);
            CountUnread();
        }

        CreateData();
    }

    private void CountUnread()
    {
        int count = 0;
        foreach (var mail in mails)
        {
            if (mail.status == 0)
                count++;
        }
        FindObjectOfType<TemplateScreen>().updateMail(count);
    }

    private void CreateData()
    {
        // With offset 30, 12 mails and 42 in total, this shows "31-42/42行".
        PageText.text = string.Format("{0}-{1}/{2}行", page + 1, page + mails.Count, totalMail);
        //page check

        if (totalMail <= 30)
        {
            Prev.interactable = false;
            textPrev.enabled = false;
            Next.interactable = false;
            textNext.enabled = false;
        }
        else
        {
            if (page <= 0)
            {
                Prev.interactable = false;
                textPrev.enabled = false;
                Next.interactable = true;
                textNext.enabled = true;
            }
            else
            {
                // This is the last page, because the offset plus this page's count reaches the
                // total.
                if (page + mails.Count >= totalMail && page > 0)
                {
                    Next.interactable = false;
                    textNext.enabled = false;
                    Prev.interactable = true;
                    textPrev.enabled = true;
                }
                else
                {
                    Prev.interactable = true;
                    textPrev.enabled = true;
                    Next.interactable = true;
                    textNext.enabled = true;
                }
            }
        }

        // The old rows are destroyed before Initialize so that rows from the previous page do not
        // remain.
        foreach (var item in scroll.ListItems)
            Destroy(((UIItemListMail)item).gameObject);
        scroll.ListItems.Clear();

        Debug.Log("MailInitData");
        var list = new List<ItemDataBase>();

        // Each placeholder gets its content later through CreateOneItem by index.
        for (int i = 0; i < mails.Count; i++)
            list.Add(new ItemDataBase());

        scroll.Initialize(list);
    }

    public void OnBackClick()
    {
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenMailboxScreen(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenHomeScreen(true);
    }

    private void OnDisable()
    {
        // Reports the unread count from the last loaded page when the screen is hidden.
        CountUnread();
    }
}
