using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Friends and mail: the friend list (FriendScreen) with its buttons to search, to the sent requests
        /// and to the received invites (RequestFriendScreen, whose detail answers an invite); the player search
        /// (SearchPlayerScreen), whose rows open the player detail with its friend-request button; the mailbox
        /// (MailScreen) with its pages, receive-all button and the mail detail (MailDetailControl).</summary>
        static void HomeSocial(GameObject canvas)
        {
            // The friend list: a row per friend; back home, search, sent requests and received invites.
            var friendScreen = canvas.transform.Find("friendScreen").gameObject;
            var friends = friendScreen.GetComponent<FriendScreen>();
            Set(friends, "friendList", Scroll<UIScrollBase>("friendList", friendScreen, SocialRowPrefab(typeof(UIItemListFriend), "nickname", "avatar")));
            foreach (var (button, text, method) in new[]
            {
                ("btnBack", "戻る", nameof(FriendScreen.OpenHome)),
                ("btnSearch", "フレンド検索", nameof(FriendScreen.OpenSearchFriend)),
                ("btnRequest", "フレンド申請送信", nameof(FriendScreen.OpenRequestFriendToOTher)),
                ("btnInvite", "フレンド申請受信", nameof(FriendScreen.OpenAcceptFriend)),
            })
            {
                var onClick = Label(Node(button, friendScreen, typeof(Button)), text).GetComponent<Button>().onClick;
                EngineHost.AddPersistentListener(onClick, friends, method);
                // The request screen takes the friend list's place; each of its ways out opens the list again.
                if (button == "btnRequest" || button == "btnInvite")
                    EngineHost.AddPersistentListener(onClick, friendScreen, nameof(GameObject.SetActive), false);
            }

            // Sent requests and received invites: a row each; the detail, whose Yes and No answer an invite.
            var requestScreen = canvas.transform.Find("requestFriendScreen").gameObject;
            var requests = requestScreen.GetComponent<RequestFriendScreen>();
            Set(requests, "scroll", Scroll<UIScrollBase>("requestList", requestScreen, SocialRowPrefab(typeof(UIItemListFriendMail), "Nickname", "SendDate", "Icon")));
            EngineHost.AddPersistentListener(Label(Node("btnBack", requestScreen, typeof(Button)), "戻る").GetComponent<Button>().onClick, requests, nameof(RequestFriendScreen.OpenFriend));
            var requestDetail = Node("requestDetail", requestScreen, typeof(DetailRequestFriend));
            var detail = requestDetail.GetComponent<DetailRequestFriend>();
            foreach (var text in new[] { "Title", "Detail", "Sender" })
                Set(detail, text, Node(text, requestDetail, typeof(Text)).GetComponent<Text>());
            foreach (var (button, text) in new[] { ("btnOK", "OK"), ("btnYes", "はい"), ("btnNo", "いいえ"), ("btnClose", "閉じる") })
            {
                var node = Label(Node(button, requestDetail, typeof(Button)), text);
                // Each button closes the detail; Yes and No first answer the invite.
                EngineHost.AddPersistentListener(node.GetComponent<Button>().onClick, requestDetail, nameof(GameObject.SetActive), false);
                if (button == "btnClose") continue;
                node.SetActive(false);
                Set(detail, button, node.GetComponent<Button>());
                if (button != "btnOK") Set(requests, button, node.GetComponent<Button>());
            }
            requestDetail.SetActive(false);
            Set(requests, "requestDetail", requestDetail);

            // The player search: the keyword box, the search button, the result rows and the no-result text.
            var searchScreen = canvas.transform.Find("searchPlayerScreen").gameObject;
            var search = searchScreen.GetComponent<SearchPlayerScreen>();
            Set(search, "scroll", Scroll<UIScrollBase>("playerList", searchScreen, SocialRowPrefab(typeof(UIItemListPlayer), "Nickname", "Avatar")));
            Set(search, "searchBox", Node("searchBox", searchScreen, typeof(InputField)).GetComponent<InputField>());
            Set(search, "btnSearch", Label(Node("btnSearch", searchScreen, typeof(Button)), "検索").GetComponent<Button>());
            var none = Label(Node("NoneText", searchScreen), "プレイヤーが見つかりません。");
            none.SetActive(false);
            Set(search, "NoneText", none);
            EngineHost.AddPersistentListener(Label(Node("btnClose", searchScreen, typeof(Button)), "閉じる").GetComponent<Button>().onClick, search, nameof(SearchPlayerScreen.Close));

            // The player detail's friend request button and the notice that the request was sent.
            var playerDetail = canvas.transform.Find("playerDetailScreen").gameObject;
            var information = playerDetail.GetComponent<PlayerInformationController>();
            Set(information, "btnSendFriendReq", Label(Node("btnSendFriendReq", playerDetail, typeof(Button)), "フレンド申請").GetComponent<Button>());
            var sent = Label(Node("Noti", playerDetail), "フレンド申請を送信しました。");
            sent.SetActive(false);
            Set(information, "Noti", sent);
            // A row of the card's ride history: its placing, course, date and time.
            EngineHost.RegisterPrefab("UI/HistorySlot", () =>
            {
                var slot = Node("HistorySlot", null, typeof(RectTransform), typeof(HistorySlot));
                foreach (var text in new[] { "txtRanking", "txtCourseName", "txtDate", "txtTime" })
                    Set(slot.GetComponent<HistorySlot>(), text, Node(text, slot, typeof(Text)).GetComponent<Text>());
                return slot;
            });
            Set(information, "historySlot", Resources.Load<GameObject>("UI/HistorySlot"));

            // The mailbox: a row per mail, the page text and buttons, receive-all, the notice and the loading cover.
            var mailScreen = canvas.transform.Find("mailScreen").gameObject;
            var mail = mailScreen.GetComponent<MailScreen>();
            Set(mail, "scroll", Scroll<UIScrollBase>("mailList", mailScreen, SocialRowPrefab(typeof(UIItemListMail), "mailName", "mailTime", "checker")));
            Set(mail, "PageText", Node("PageText", mailScreen, typeof(Text)).GetComponent<Text>());
            foreach (var (button, text, forward) in new[] { ("Prev", "前へ", false), ("Next", "次へ", true) })
            {
                var node = Node(button, mailScreen, typeof(Button));
                Set(mail, button, node.GetComponent<Button>());
                var label = Node("Text", node, typeof(Text)).GetComponent<Text>();
                label.text = text;
                Set(mail, "text" + button, label);
                EngineHost.AddPersistentListener(node.GetComponent<Button>().onClick, mail, nameof(MailScreen.changepage), forward);
            }
            Set(mail, "btnReceiveAll", Label(Node("btnReceiveAll", mailScreen, typeof(Button)), "一括受取").GetComponent<Button>());
            EngineHost.AddPersistentListener(Label(Node("btnBack", mailScreen, typeof(Button)), "戻る").GetComponent<Button>().onClick, mail, nameof(MailScreen.OnBackClick));
            var (notice, noticeText) = SocialNotice(mailScreen);
            Set(mail, "NotiPanel", notice);
            Set(mail, "NotiText", noticeText);
            var loading = Node("loadScreen", mailScreen);
            loading.SetActive(false);
            Set(mail, "loadScreen", loading);

            // The mail detail: title, sender, text, the receive-points button and its notice; closed by its button.
            var mailDetail = Node("MailDetail", mailScreen, typeof(MailDetailControl));
            var control = mailDetail.GetComponent<MailDetailControl>();
            foreach (var text in new[] { "Title", "Sender", "Detail" })
                Set(control, text, Node(text, mailDetail, typeof(Text)).GetComponent<Text>());
            var receive = Label(Node("btnReceivePoint", mailDetail, typeof(Button)), "受け取る");
            receive.SetActive(false);
            Set(control, "btnReceivePoint", receive.GetComponent<Button>());
            var (detailNotice, detailNoticeText) = SocialNotice(mailDetail);
            Set(control, "NotiPanel", detailNotice);
            Set(control, "NotiText", detailNoticeText);
            EngineHost.AddPersistentListener(Label(Node("btnClose", mailDetail, typeof(Button)), "閉じる").GetComponent<Button>().onClick, mailDetail, nameof(GameObject.SetActive), false);
            mailDetail.SetActive(false);
            Set(mail, "MailDetail", mailDetail);
        }

        /// <summary>A notice panel, closed, with its text.</summary>
        static (GameObject, Text) SocialNotice(GameObject parent)
        {
            var panel = Node("NotiPanel", parent);
            var text = Node("NotiText", panel, typeof(Text)).GetComponent<Text>();
            panel.SetActive(false);
            return (panel, text);
        }

        /// <summary>A row of the friend, request, search or mail list: its button, and the named fields as texts,
        /// images or (the read mark) an object.</summary>
        static UIScrollItemBase SocialRowPrefab(Type row, params string[] fields)
        {
            EngineHost.RegisterPrefab("UI/" + row.Name, () =>
            {
                var item = Node(row.Name, null, row, typeof(Image), typeof(Button));
                var component = item.GetComponent(row);
                Set(component, "btnClick", item.GetComponent<Button>());
                foreach (var field in fields)
                {
                    var type = row.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType;
                    var node = type == typeof(GameObject) ? Node(field, item) : Node(field, item, type);
                    Set(component, field, type == typeof(GameObject) ? node : (object)node.GetComponent(type));
                }
                return item;
            });
            return Resources.Load<GameObject>("UI/" + row.Name).GetComponent<UIScrollItemBase>();
        }
    }
}
