using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>LiveStreamScene (Watch on the top screen): the screen (LivestreamController) with its three sections
        /// (live, archive videos by category, VR courses), whose buttons open them with InitMainData, the category
        /// detail, the watch screen with the web view and the live chat (LivechatManager, always found: it stays on the
        /// screen's own object), and TopSceneManager with the archive list as in TopScene.</summary>
        static void LiveStreamScene()
        {
            var canvas = UIScene();
            var manager = TopSceneManagerNode();
            LiveStreamWays();

            var screen = Node("LiveStream", canvas, typeof(LivestreamController), typeof(UIZoomScreen), typeof(LivechatManager));
            var live = screen.GetComponent<LivestreamController>();
            var loading = Node("LoadingPanel", screen);
            loading.SetActive(false);
            Set(live, "LoadingPanel", loading);

            var main = Node("MainMenu", screen);
            Set(live, "MainMenu", main);
            Set(live, "BackToTop", Label(Node("BackToTop", main, typeof(Button)), "TOP").GetComponent<Button>());
            var sections = new List<GameObject>();
            foreach (var (button, name, text) in new[] { ("liveButton", "liveSection", "LIVE"), ("ArchiveButton", "archiveSection", "ARCHIVE"), ("VRButton", "vrSection", "VR") })
            {
                var open = Label(Node(button, main, typeof(Button)), text).GetComponent<Button>();
                EngineHost.AddPersistentListener(open.onClick, live, nameof(LivestreamController.InitMainData), sections.Count);
                Set(live, button, open);
                var section = Node(name, main);
                section.SetActive(false);
                sections.Add(section);
            }
            Set(live, "listMain", sections);

            // Live: the upcoming one and the one on air, each block shown or hidden through its texts' parents.
            var videos = Node("videos", sections[0]);
            var noVideo = Node("NovideoPlaceholder", sections[0]);
            Set(live, "NovideoPlaceholder", noVideo);
            Set(live, "ThumbnailImage", Node("ThumbnailImage", Node("thumbnail", videos), typeof(Image)).GetComponent<Image>());
            Set(live, "OverviewText", Node("OverviewText", Node("overview", videos), typeof(Text)).GetComponent<Text>());
            var upcoming = Node("upcoming", videos);
            Set(live, "upcomingThumbnail", Node("upcomingThumbnail", upcoming, typeof(Image), typeof(LoadOnlineImageToCanvas)).GetComponent<Image>());
            foreach (var text in new[] { "upcomingTitle", "upcomingDate", "upcomingTime" })
                Set(live, text, Node(text, upcoming, typeof(Text)).GetComponent<Text>());
            var onAir = Node("onAir", videos);
            var info = Node("info", Node("frame", Node("panel", onAir)));
            Set(live, "LiveTitle", Node("LiveTitle", info, typeof(Text)).GetComponent<Text>());
            Set(live, "LiveDes", Node("LiveDes", info, typeof(Text)).GetComponent<Text>());
            Set(live, "LiveThumbnail", Node("LiveThumbnail", onAir, typeof(Image), typeof(LoadOnlineImageToCanvas)).GetComponent<Image>());
            Set(live, "btnWatchLive", Label(Node("btnWatchLive", onAir, typeof(Button)), "視聴する").GetComponent<Button>());
            var noLive = Node("ListLivePlaceHolder", sections[0]);
            Set(live, "ListLivePlaceHolder", noLive);
            // The placeholders show only once the list says so.
            noVideo.SetActive(false);
            noLive.SetActive(false);
            Set(live, "scrollLive", Scroll<UIScrollBase>("scrollLive", sections[0], VimeoRowPrefab()));

            // Archive: a category row (CateVimeo) for each category, made by ControllCateVimeo.
            var categories = Node("cateVimeo", sections[1], typeof(ControllCateVimeo)).GetComponent<ControllCateVimeo>();
            Set(live, "cateVimeo", categories);
            Set(categories, "Content", Node("Content", categories.gameObject).transform);
            Set(categories, "prefabCateVimeo", CategoryRowPrefab(live));
            Set(categories, "live", live);

            // VR: a card (VRContentElement) for each course.
            Set(live, "content", Node("content", sections[2]).transform);
            Set(live, "prefabVRContent", VRCardPrefab());

            var detail = Node("detailVimeo", main, typeof(DetailCategoryVimeo)).GetComponent<DetailCategoryVimeo>();
            live.detailVimeo = detail;
            detail.keyS = Node("keyS", detail.gameObject, typeof(Text)).GetComponent<Text>();
            Set(detail, "input", Node("input", detail.gameObject, typeof(InputField)).GetComponent<InputField>());
            Set(detail, "search", Label(Node("search", detail.gameObject, typeof(Button)), "検索").GetComponent<Button>());
            Set(detail, "sort", Label(Node("sort", detail.gameObject, typeof(Button)), "並び替え").GetComponent<Button>());
            detail.uIScroll = Scroll<UIScrollBase>("list", detail.gameObject, VimeoRowPrefab());

            // The watch screen: the video box with the web view, the chat box, the video's title and description.
            var watch = Node("WatchVideoScreen", screen);
            Set(live, "WatchVideoScreen", watch);
            Set(live, "VimeoScreen", Node("VimeoScreen", watch));
            var box = Node("VideoBox", watch);
            Set(live, "VideoBox", box.GetComponent<RectTransform>());
            Set(live, "canvasWebViewPrefab", Node("CanvasWebViewPrefab", box, typeof(Vuplex.WebView.CanvasWebViewPrefab)).GetComponent<Vuplex.WebView.CanvasWebViewPrefab>());
            Set(Node("btnExpand", box, typeof(Button), typeof(ExpandButton)).GetComponent<ExpandButton>(), "target", box.GetComponent<RectTransform>());
            var title = Node("VideoTitle", watch, typeof(Text)).GetComponent<Text>();
            var description = Node("VideoDes", watch, typeof(Text)).GetComponent<Text>();
            Set(live, "VideoTitle", title);
            Set(live, "VideoDes", description);
            Set(categories, "VideoTile", title);
            Set(categories, "VideoDes", description);
            var chat = Node("ChatBox", watch);
            chat.SetActive(false);
            Set(live, "ChatBox", chat.GetComponent<RectTransform>());
            Set(screen.GetComponent<LivechatManager>(), "TextsBox", Node("TextsBox", chat));
            Set(screen.GetComponent<LivechatManager>(), "MessagePrefab", ChatLinePrefab());
            Set(live, "ChatContents", Node("ChatContents", chat, typeof(InputField)).GetComponent<InputField>());
            foreach (var (button, text) in new[] { ("BtnSendChat", "送信"), ("btnHideChat", "チャットを隠す"), ("btnCloseChat", "×") })
                Set(live, button, Label(Node(button, chat, typeof(Button)), text).GetComponent<Button>());
            var showChat = Label(Node("btnShowChat", watch, typeof(Button)), "チャット");
            showChat.SetActive(false);
            Set(live, "btnShowChat", showChat.GetComponent<Button>());
            Set(live, "btnBackToTop", Label(Node("btnBackToTop", watch, typeof(Button)), "TOP").GetComponent<Button>());
            // Stop: back to the menu's live section (which leaves the chat and blanks the web view).
            var stop = Label(Node("BtnStopWatching", watch, typeof(Button)), "視聴をやめる").GetComponent<Button>();
            EngineHost.AddPersistentListener(stop.onClick, watch, nameof(GameObject.SetActive), false);
            EngineHost.AddPersistentListener(stop.onClick, main, nameof(GameObject.SetActive), true);
            EngineHost.AddPersistentListener(stop.onClick, live, nameof(LivestreamController.InitMainData), 0);
            Set(live, "BtnStopWatching", stop);
            watch.SetActive(false);

            // The subscription offer's purchase (IAPManager) and the option screen.
            Payment(canvas);
            LiveStreamOption(canvas, screen);

            Set(live, "VimeoControl", manager.GetComponentInChildren<VimeoVideoController>());
            // The VR course's download screen: the course video download screen, closed until a download button opens it.
            var download = Object.Instantiate(DownloadScreenPrefab(), screen.transform);
            download.gameObject.SetActive(false);
            Set(live, "downloadScreen", download);
        }

        /// <summary>The option screen of this scene (OptionCanvas), opened by the menu's setting button: OK closes it;
        /// its licence screen (LicenseControl) and change-password screen (ChangePasswordScreen) are its own here (no
        /// ScreenManager), each closed by its own button, the licence's giving the option screen back.</summary>
        static void LiveStreamOption(GameObject canvas, GameObject menu)
        {
            var screen = Node("optionScreen", canvas, typeof(OptionCanvas));
            var option = OptionScreen(screen);
            EngineHost.AddPersistentListener(Label(Node("btnSetting", menu, typeof(Button)), "設定").GetComponent<Button>().onClick, screen, nameof(GameObject.SetActive), true);
            var ok = Label(Node("btnOK", screen, typeof(Button)), "OK").GetComponent<Button>();
            EngineHost.AddPersistentListener(ok.onClick, screen, nameof(GameObject.SetActive), false);
            Set(option, "btnOK", ok);
            Set(option, "btnGiftCode", Label(Node("btnGiftCode", screen, typeof(Button)), "招待コード").GetComponent<Button>());
            GiftCodePanel(screen.transform);
            EngineHost.AddPersistentListener(Label(Node("btnChangePassword", screen, typeof(Button)), "パスワード変更").GetComponent<Button>().onClick,
                option, nameof(OptionCanvas.OpenChangePassword));

            var license = Node("license", canvas, typeof(LicenseControl));
            var close = Label(Node("btnClose", license, typeof(Button)), "閉じる").GetComponent<Button>();
            EngineHost.AddPersistentListener(close.onClick, license, nameof(GameObject.SetActive), false);
            EngineHost.AddPersistentListener(close.onClick, screen, nameof(GameObject.SetActive), true);
            Set(option, "screenLicense", license);
            var password = Node("changePasswordScreen", canvas, typeof(ChangePasswordScreen));
            PasswordScreen(password);
            Set(option, "screenChangePW", password);
            foreach (var closed in new[] { screen, license, password }) closed.SetActive(false);
        }

        /// <summary>A video row (ItemListVimeo): its thumbnail, title and button.</summary>
        static UIScrollItemBase VimeoRowPrefab()
        {
            EngineHost.RegisterPrefab("UI/ItemListVimeo", () =>
            {
                var item = Node("ItemListVimeo", null, typeof(ItemListVimeo));
                var row = item.GetComponent<ItemListVimeo>();
                Set(row, "Thumbnail", Node("Thumbnail", item, typeof(Image)).GetComponent<Image>());
                row.VideoTitle = Node("VideoTitle", item, typeof(Text)).GetComponent<Text>();
                Set(row, "btnClick", Node("btnClick", item, typeof(Button)).GetComponent<Button>());
                return item;
            });
            return Resources.Load<GameObject>("UI/ItemListVimeo").GetComponent<ItemListVimeo>();
        }

        /// <summary>A category row (CateVimeo): its title, its video list and More; its screen is the scene's
        /// (ControllCateVimeo sets it on each row again).</summary>
        static GameObject CategoryRowPrefab(LivestreamController live)
        {
            EngineHost.RegisterPrefab("UI/CateVimeo", () =>
            {
                var row = Node("CateVimeo", null, typeof(CateVimeo));
                var category = row.GetComponent<CateVimeo>();
                Set(category, "textTitle", Node("textTitle", row, typeof(Text)).GetComponent<Text>());
                Set(category, "scrollVimeo", Scroll<UIScrollBase>("scrollVimeo", row, VimeoRowPrefab()));
                category.btnMore = Label(Node("btnMore", row, typeof(Button)), "もっと見る").GetComponent<Button>();
                category.live = live;
                return row;
            });
            return Resources.Load<GameObject>("UI/CateVimeo");
        }

        /// <summary>A VR course card (VRContentElement): its image, name and overview, download and join.</summary>
        static GameObject VRCardPrefab()
        {
            EngineHost.RegisterPrefab("UI/VRContent", () =>
            {
                var card = Node("VRContent", null, typeof(VRContentElement));
                var element = card.GetComponent<VRContentElement>();
                Set(element, "thumbnail", Node("thumbnail", card, typeof(Image)).GetComponent<Image>());
                Set(element, "overview", Node("overview", card, typeof(Text)).GetComponent<Text>());
                element.downloadSource = Label(Node("downloadSource", card, typeof(Button)), "ダウンロード").GetComponent<Button>();
                element.join = Label(Node("join", card, typeof(Button)), "参加").GetComponent<Button>();
                return card;
            });
            return Resources.Load<GameObject>("UI/VRContent");
        }

        /// <summary>A chat line (UIItemLiveChat): the sender's avatar and "name: content".</summary>
        static GameObject ChatLinePrefab()
        {
            EngineHost.RegisterPrefab("UI/LiveChatItem", () =>
            {
                var line = Node("LiveChatItem", null, typeof(UIItemLiveChat));
                Set(line.GetComponent<UIItemLiveChat>(), "MessageContent", Node("MessageContent", line, typeof(Text)).GetComponent<Text>());
                line.GetComponent<UIItemLiveChat>().Avatar = Node("Avatar", line, typeof(Image)).GetComponent<Image>();
                return line;
            });
            return Resources.Load<GameObject>("UI/LiveChatItem");
        }
    }
}
