/*
 * Fills a mail detail view and, for a mail with unclaimed points, shows a button that claims them.
 * The claim sends a mail update and reloads one page of 30 mails into RuntimeData. It then
 * refreshes the TemplateScreen and MailScreen found in the scene and shows a notice for two
 * seconds.
 */
using UniRx.Async;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MailDetailControl : MonoBehaviour
{
    [SerializeField] Text Title;
    [SerializeField] Text Sender;
    [SerializeField] Text Detail;

    [SerializeField] Button btnReceivePoint;

    [SerializeField] Text NotiText;
    [SerializeField] GameObject NotiPanel;

    public void SetMailContent(string title, string sender, string detail, int c_mail, bool isReceivedPoint, int page, int point = 0)
    {
        // Hidden first so that a mail without points, or with points already received, shows no
        // button left over from an earlier mail.
        this.btnReceivePoint.gameObject.SetActive(false);
        if (point == 0)
            this.btnReceivePoint.gameObject.SetActive(false);
        else 
            if (!isReceivedPoint)
            {
                // Clears the earlier mail's handler so that one press claims only this mail.
                btnReceivePoint.onClick.RemoveAllListeners();
                btnReceivePoint.onClick.AddListener(() => receivedPoint(point, c_mail, page).Forget());
                this.btnReceivePoint.gameObject.SetActive(true);
            }

        this.Title.text = title;
        this.Sender.text = "送信者： " + sender;
        this.Detail.text = detail;
    }

    protected virtual async UniTask receivedPoint(int point, int c_mail ,int page)
    {
        // Hidden before the request so the claim can't be pressed again while it runs.
        btnReceivePoint.gameObject.SetActive(false);
        bool isSuccess = await Networking.Api.User.PutMailInfo(new PutMailRequest.PutObject
        {
            ReadOnly = false
        }, c_mail);

        if (isSuccess)
            RuntimeData.mails = await Networking.Api.User.GetMailInfo(30, page);

        FindObjectOfType<TemplateScreen>().updateData();
        NotiText.text = $"{point}Pointが受け取りました";
        NotiPanel.SetActive(true);

        FindObjectOfType<MailScreen>().GetMail().Forget();

        await UniTask.Delay(TimeSpan.FromMilliseconds(2000));
        NotiPanel.SetActive(false);
    }
}
