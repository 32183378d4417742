using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>HomeScene: home, store, garage, missions, ranking, friends, mail, options, devices, maps.</summary>
        static void HomeScene()
        {
            var canvas = UIScene();

            // Devices: the BLEManager is one of the long-lived managers above.
            DeviceSettings(canvas);
            Shell(canvas);
            HomeEvents(canvas);
            HomeNotices(canvas);
            HomeStore(canvas);
            HomeGarage(canvas);
            HomeRanking(canvas);
            HomeMission(canvas);
            HomeSocial(canvas);
            HomeProfile(canvas);
            HomeOption(canvas);
            HomeEventMaps(canvas);
            HomeShareLobby(canvas);
            HomeShareRide(canvas);
            HomeSubscription(canvas);
            HomeTraining(canvas);
            HomeDownload(canvas);
        }

        /// <summary>The screens ScreenManager, BottomHomeManager, TemplateScreen and Menu open: home open, the
        /// others closed until their button opens them; the header and the bottom bar.</summary>
        static void Shell(GameObject canvas)
        {
            var screens = canvas.GetComponentInChildren<ScreenManager>(true);
            GameObject Screen(string field, string name, params System.Type[] components)
            {
                var screen = Node(name, canvas, components);
                screen.SetActive(false);
                if (field != null) Set(screens, field, screen);
                return screen;
            }

            var home = Node("homeScreen", canvas, typeof(HomeScreen));
            Set(screens, "homeScreen", home);
            Set(home.GetComponent<HomeScreen>(), "btnFreeRideMode", Label(Node("btnFreeRideMode", home, typeof(Button)), "btnFreeRideMode").GetComponent<Button>());
            home.transform.Find("btnFreeRideMode").gameObject.SetActive(false);
            // The rider model is a showroom object outside the canvas: the store and garage find it while home is closed.
            Set(home.GetComponent<HomeScreen>(), "parentModel", Node("parentModel", null).transform);

            Screen("changePasswordScreen", "changePasswordScreen", typeof(ChangePasswordScreen));
            // The player detail screen's way to the garage (PlayerDetailScreen.OpenGarage).
            var detail = Screen("playerDetailScreen", "playerDetailScreen", typeof(PlayerInformationController), typeof(PlayerDetailScreen));
            EngineHost.AddPersistentListener(Label(Node("btnGarage", detail, typeof(Button)), "ガレージ").GetComponent<Button>().onClick,
                detail.GetComponent<PlayerDetailScreen>(), nameof(PlayerDetailScreen.OpenGarage));
            // ProfileScreen uses the image picker on its own object.
            Screen("profileScreen", "profileScreen", typeof(ImagePicker), typeof(ProfileScreen));
            Screen("mailScreen", "mailScreen", typeof(MailScreen));
            Screen("friendScreen", "friendScreen", typeof(FriendScreen));
            Screen("requestFriendScreen", "requestFriendScreen", typeof(RequestFriendScreen));
            Screen("searchPlayerScreen", "searchPlayerScreen", typeof(SearchPlayerScreen));
            Screen("missionScreen", "missionScreen", typeof(MissionScreen));
            screens.checkDataScreen = Screen(null, "checkDataScreen");
            var option = Screen("optionScreen", "optionScreen", typeof(OptionCanvas));
            Set(option.GetComponent<OptionCanvas>(), "btnGiftCode", Label(Node("btnGiftCode", option, typeof(Button)), "招待コード").GetComponent<Button>());
            Screen("garageScreen", "garageScreen", typeof(GarageScreen));
            Screen("storeScreen", "storeScreen", typeof(StoreScreen));
            Screen("license", "license", typeof(LicenseControl));
            Screen("connectDeviceScreen", "connectDeviceScreen");
            Screen("freerideScreen", "freerideScreen", typeof(MapFreeRideScreen));
            Screen("raceScreen", "raceScreen", typeof(CanvasGroup), typeof(MapRaceScreen));
            Screen("eventScreen", "eventScreen", typeof(CanvasGroup), typeof(MapEventScreen));
            Screen("trainingScreen", "trainingScreen", typeof(MapTrainningScreen));

            Header(screens);
            BottomBar(canvas, home);
            // The friend list's request badge stands on the menu's friend entry, which is shown while the friend
            // screen is closed; its count text is read from the first preload on.
            var requests = Node("TxtCountFr", canvas.transform.Find("Menu").gameObject);
            Node("count", requests, typeof(Text));
            Set(Object.FindObjectOfType<FriendScreen>(true), "TxtCountFr", requests);
        }

        /// <summary>The bottom bar (BottomHomeManager): a button with its HomeButtomItem for each full screen; home is
        /// the main screen it returns to.</summary>
        static void BottomBar(GameObject canvas, GameObject home)
        {
            var bar = Node("bottomHome", canvas, typeof(BottomHomeManager));
            var manager = bar.GetComponent<BottomHomeManager>();
            var bottom = Node("bottom", bar);
            Set(manager, "bottom", bottom.GetComponent<RectTransform>());
            foreach (var button in new[] { "btnHome", "btnPlayer", "btnMission", "btnDeviceSetting", "btnStore", "btnGarage" })
            {
                var node = Label(Node(button, bottom, typeof(Image), typeof(Button), typeof(HomeButtomItem)), button);
                Set(node.GetComponent<HomeButtomItem>(), "_image", node.GetComponent<Image>());
                Set(node.GetComponent<HomeButtomItem>(), "text", node.GetComponentInChildren<Text>());
                Set(manager, button, node.GetComponent<Button>());
                Set(manager, "item" + button.Substring(3), node.GetComponent<HomeButtomItem>());
            }
            Set(manager, "main", home);
            foreach (var hidden in new[] { "Blur", "image1", "image2", "image3" })
            {
                var node = Node(hidden, bar);
                node.SetActive(false);
                Set(manager, hidden, node);
            }
        }

        /// <summary>The header (TemplateScreen): mail, friend, setting and back-to-top buttons each in the group
        /// that the header shows or hides.</summary>
        static void Header(ScreenManager screens)
        {
            var header = Node("templateScreen", screens.gameObject, typeof(TemplateScreen));
            var template = header.GetComponent<TemplateScreen>();
            Set(screens, "templateScreen", template);
            foreach (var button in new[] { "btnMail", "btnFriend", "btnSetting", "btnBackTop" })
                Set(template, button, Label(Node(button, Node(button + "Group", header), typeof(Button)), button).GetComponent<Button>());
            foreach (var button in new[] { "btnHome", "btnMenu", "btnBackToTop" })
                Set(template, button, Label(Node(button, header, typeof(Button)), button).GetComponent<Button>());
            // The mail and friend badges: a count text under each.
            foreach (var badge in new[] { "txtNumberMail", "txtNumberMailSubmenu", "txtNumberFriend", "txtNumberFriendSubmenu" })
            {
                var node = Node(badge, header);
                Node("count", node, typeof(Text));
                node.SetActive(false);
                Set(template, badge, node);
            }
            Set(template, "TopPanel", Node("TopPanel", header, typeof(OnStartListenerComponent)));
            // The share-ride panels of the map screens' header, closed in home.
            var shareRide = Node("createSRController", header, typeof(CreateShareRideController));
            shareRide.SetActive(false);
            Set(template, "createSRController", shareRide.GetComponent<CreateShareRideController>());
            foreach (var panel in new[] { "createSRPanel", "settingPanel", "selectPanel", "joinSRPanel" })
            {
                var node = Node(panel, header);
                node.SetActive(false);
                Set(template, panel, node);
            }
        }

        /// <summary>The device popup (ScreenManager.connectDevicePopup: ConnectDeviceScreen and its DeviceItem
        /// rows), closed at start, and the Menu whose device button opens it.</summary>
        static void DeviceSettings(GameObject canvas)
        {
            var camera = Node("Main Camera", null, typeof(Camera));
            camera.tag = "MainCamera";
            var screens = Node("ScreenManager", canvas, typeof(ScreenManager)).GetComponent<ScreenManager>();

            var popup = Node("connectDevicePopup", canvas, typeof(ConnectDeviceScreen));
            var screen = popup.GetComponent<ConnectDeviceScreen>();
            Set(screen, "btnFinishScreen", Label(Node("btnFinishScreen", popup, typeof(Button)), "btnFinishScreen").GetComponent<Button>());
            Set(screen, "btnScan", Label(Node("btnScan", popup, typeof(Button)), "btnScan").GetComponent<Button>());
            var scroll = Scroll<UIScrollBase>("deviceScroll", popup, DeviceItemPrefab());
            // Rows are named after their device so that `click NAME/btnClick` reaches each one (the
            // clones of one prefab share a name).
            scroll.OnCreateOneItem = item => item.name = ((ConnectedDeviceData)item.CurrentData).deviceName;
            Set(screen, "deviceScroll", scroll);
            var scanInfo = Node("scanInfoPopup", popup, typeof(CustomPopupScanInfo));
            Set(scanInfo.GetComponent<CustomPopupScanInfo>(), "txtName", Node("txtName", scanInfo, typeof(Text)).GetComponent<Text>());
            scanInfo.SetActive(false);
            screen.scanInfoPopup = scanInfo.GetComponent<CustomPopupScanInfo>();
            popup.SetActive(false);
            Set(screens, "connectDevicePopup", popup);

            var menu = Node("Menu", canvas, typeof(Menu)).GetComponent<Menu>();
            var openMenu = Label(Node("btnMenu", menu.gameObject, typeof(Button)), "btnMenu");
            EngineHost.AddPersistentListener(openMenu.GetComponent<Button>().onClick, menu, nameof(Menu.OpenMenu));
            var panel = Node("menu", menu.gameObject);
            var deviceSetting = Label(Node("btnSettingDevice", panel, typeof(Button)), "デバイス設定");
            EngineHost.AddPersistentListener(deviceSetting.GetComponent<Button>().onClick, menu, nameof(Menu.OpenSettingDeviceScreen));
            foreach (var (button, text, method) in new[]
            {
                ("btnSetting", "設定", nameof(Menu.OpenOptionScreen)),
                ("btnChangePassword", "パスワード変更", nameof(Menu.OpenChangePasswordScreen)),
                ("btnProfile", "プロフィール", nameof(Menu.OpenProfileScreen)),
                ("btnMission", "ミッション", nameof(Menu.OpenMissionScreen)),
                ("btnFriend", "フレンド", nameof(Menu.OpenFriendScreen)),
                ("btnMail", "メール", nameof(Menu.OpenMailScreen)),
            })
                EngineHost.AddPersistentListener(Label(Node(button, panel, typeof(Button)), text).GetComponent<Button>().onClick, menu, method);
            panel.SetActive(false);
            Set(menu, "menu", panel);
        }

        /// <summary>The row prefab of the device list: its name, and the button that connects or disconnects.</summary>
        static UIScrollItemBase DeviceItemPrefab()
        {
            EngineHost.RegisterPrefab("UI/DeviceItem", () =>
            {
                var item = Node("DeviceItem", null, typeof(DeviceItem));
                var row = item.GetComponent<DeviceItem>();
                Set(row, "text", Node("text", item, typeof(Text)).GetComponent<Text>());
                var button = Label(Node("btnClick", item, typeof(Image), typeof(Button)), "接続");
                Set(row, "btnClick", button.GetComponent<Button>());
                Set(row, "connectButtonBG", button.GetComponent<Image>());
                return item;
            });
            return Resources.Load<GameObject>("UI/DeviceItem").GetComponent<DeviceItem>();
        }
    }
}
