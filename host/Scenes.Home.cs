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

            // Devices (issue 5): the BLEManager is one of the long-lived managers above.
            DeviceSettings(canvas);
        }

        /// <summary>The device popup (ScreenManager.connectDevicePopup: ConnectDeviceScreen and its DeviceItem
        /// rows), closed at start, and the Menu whose device button opens it.</summary>
        static void DeviceSettings(GameObject canvas)
        {
            var camera = Node("Main Camera", null, typeof(Camera));
            camera.tag = "MainCamera";
            var screens = Node("ScreenManager", canvas, typeof(ScreenManager)).GetComponent<ScreenManager>();
            // The header (TemplateScreen) needs the signed-in rider and the master data, which the home
            // screens bring (issue 4); until it joins the scene, ScreenManager holds an inert copy.
            EngineHost.RegisterPrefab("UI/TemplateScreen", () => Node("templateScreen", null, typeof(TemplateScreen)));
            Set(screens, "templateScreen", Resources.Load<GameObject>("UI/TemplateScreen").GetComponent<TemplateScreen>());

            var popup = Node("connectDevicePopup", canvas, typeof(ConnectDeviceScreen));
            var screen = popup.GetComponent<ConnectDeviceScreen>();
            Set(screen, "btnFinishScreen", Label(Node("btnFinishScreen", popup, typeof(Button)), "btnFinishScreen").GetComponent<Button>());
            Set(screen, "btnScan", Label(Node("btnScan", popup, typeof(Button)), "btnScan").GetComponent<Button>());
            var scroll = Node("deviceScroll", popup, typeof(UIScrollBase)).GetComponent<UIScrollBase>();
            Set(scroll, "content", Node("content", scroll.gameObject).transform);
            Set(scroll, "itemPrefab", DeviceItemPrefab());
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
