using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The share-ride list (MapFreeRideScreen, mode 1): opened by the home screen's free ride button as the
        /// inspector wires it (the screen's SetActive and ScreenManager.OpenMapFreeRideScreen, which only sets the mode);
        /// its ride list and booked-rider list with their row prefabs, its buttons and sort switches, both course maps
        /// (CourseMaps); the header's create/edit panel (CreateShareRideController with its course list, which draws on
        /// the screen's maps, and its settings form).</summary>
        static void HomeShareRide(GameObject canvas)
        {
            var screens = canvas.GetComponentInChildren<ScreenManager>(true);
            var screen = canvas.transform.Find("freerideScreen").gameObject;
            var freeRide = screen.GetComponent<MapFreeRideScreen>();
            var open = canvas.transform.Find("homeScreen/btnFreeRideMode").GetComponent<Button>().onClick;
            EngineHost.AddPersistentListener(open, screen, nameof(GameObject.SetActive), true);
            EngineHost.AddPersistentListener(open, screens, nameof(ScreenManager.OpenMapFreeRideScreen), true);

            Set(freeRide, "scroll", Scroll<UIScrollBase>("srScroll", screen, CourseRowPrefab()));
            Set(freeRide, "scrollGhost", Scroll<UIScrollBase>("playerScroll", screen, PlayerRowPrefab()));
            foreach (var text in new[] { "textName", "textHostName", "textStartTime", "textVideoTime", "textDistance", "txtPlayerCount", "txtBtnRegisterSR" })
                Set(freeRide, text, Node(text, screen, typeof(Text)).GetComponent<Text>());
            foreach (var (button, label) in new[] { ("btnCreateSR", "シェアライド作成"), ("btnEditSR", "編集"), ("btnJoinSR", "参加"), ("btnBack", "戻る") })
                Set(freeRide, button, Label(Node(button, screen, typeof(Button)), label).GetComponent<Button>());
            // The book button's label is the screen's txtBtnRegisterSR; the red mask marks a booking.
            var register = Node("btnRegisterSR", screen, typeof(Button));
            screen.transform.Find("txtBtnRegisterSR").SetParent(register.transform, false);
            Set(freeRide, "btnRegisterSR", register.GetComponent<Button>());
            var mask = Node("registerRedMask", register);
            mask.SetActive(false);
            Set(freeRide, "registerRedMask", mask);
            foreach (var toggle in new[] { "toggleSortName", "toggleSortTime" })
                Set(freeRide, toggle, OnOff(toggle, screen));
            Node("Canvas", screen, typeof(Canvas));
            // The selected ride's maps, which the create panel's course list draws on too.
            var (mapbox, online) = CourseMaps(screen, freeRide);

            // The header's panel, closed until create or edit.
            var template = canvas.GetComponentInChildren<TemplateScreen>(true);
            var header = template.gameObject;
            var controller = header.transform.Find("createSRController").GetComponent<CreateShareRideController>();
            var panel = header.transform.Find("createSRPanel").gameObject;
            Set(controller, "mainPanel", panel);
            Set(controller, "listSRController", freeRide);
            var select = header.transform.Find("selectPanel").gameObject;
            var setting = header.transform.Find("settingPanel").gameObject;
            select.transform.SetParent(panel.transform, false);
            setting.transform.SetParent(panel.transform, false);
            select.SetActive(true);
            var courses = select.AddComponent<SRCourseSelectController>();
            Set(courses, "scroll", Scroll<UIScrollBase>("courseScroll", select, CourseRowPrefab()));
            Set(courses, "txtCourseTitle", Node("txtCourseTitle", select, typeof(Text)).GetComponent<Text>());
            Set(courses, "mapbox", mapbox);
            Set(courses, "map", online);
            Set(controller, "_srCourseSelectController", courses);
            Set(controller, "_srCourseSettingController", Form(setting));
            foreach (var (button, label) in new[] { ("btnSelectedCourse", "次へ"), ("btnCancelCreate", "削除"), ("btnCreateCourse", "シェアライド作成"), ("btnBack", "閉じる") })
                Set(controller, button, Label(Node(button, panel, typeof(Button)), label).GetComponent<Button>());
            // The controller belongs to the share-ride screen (its create and edit buttons), awake only while that is open.
            controller.transform.SetParent(screen.transform, false);
            controller.gameObject.SetActive(true);
        }

        /// <summary>The settings form (SRCourseSettingController): its fields, the start date's pickers (year, month,
        /// day and a time picker in minutes, 30-minute steps) and the voice-chat dropdown (0 on, 1 off).</summary>
        static SRCourseSettingController Form(GameObject setting)
        {
            var form = setting.AddComponent<SRCourseSettingController>();
            foreach (var field in new[] { "title", "description", "thumbnail", "maxParticipant", "minParticipant" })
                Set(form, field, Node(field, setting, typeof(InputField)).GetComponent<InputField>());
            var voice = Node("voiceChat", setting, typeof(Dropdown)).GetComponent<Dropdown>();
            voice.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("オン"), new Dropdown.OptionData("オフ") };
            Set(form, "voiceChat", voice);
            Set(form, "btnBackToSelectCourse", Label(Node("btnBackToSelectCourse", setting, typeof(Button)), "コース選択").GetComponent<Button>());
            var date = Node("startDate", setting, typeof(ShareRideDateManager));
            foreach (var (picker, min, max, time) in new[] { ("Year", 2000, 2100, false), ("Month", 1, 12, false), ("Day", 1, 31, false), ("Time", 0, 1410, true) })
            {
                var node = Node(picker, date);
                node.SetActive(false);
                var component = node.AddComponent<DatePicker>();
                component.MinValue = min;
                component.MaxValue = max;
                Set(component, "isTimePicker", time);
                Set(component, "txtCurrentValue", Node("value", node, typeof(InputField)).GetComponent<InputField>());
                component.btnUp = Label(Node("btnUp", node, typeof(Button)), "▲").GetComponent<Button>();
                component.btnDown = Label(Node("btnDown", node, typeof(Button)), "▼").GetComponent<Button>();
                node.SetActive(true);
                Set(date.GetComponent<ShareRideDateManager>(), picker, component);
            }
            setting.SetActive(false);
            return form;
        }

        /// <summary>A course or ride row (UIItemListCourse): its name, video time and start, its booked highlight.</summary>
        static UIScrollItemBase CourseRowPrefab()
        {
            EngineHost.RegisterPrefab("UI/ItemListCourse", () =>
            {
                var item = Node("ItemListCourse", null, typeof(Image), typeof(Button), typeof(UIItemListCourse));
                var row = item.GetComponent<UIItemListCourse>();
                Set(row, "btnClick", item.GetComponent<Button>());
                item.GetComponent<Button>().image = item.GetComponent<Image>();
                Set(row, "text", Node("text", item, typeof(Text)).GetComponent<Text>());
                row.Time = Node("Time", item, typeof(Text)).GetComponent<Text>();
                // The tag's text sits in its own box, which HideTag hides.
                Set(row, "tagTime", Node("tagTime", Node("tag", item), typeof(Text)).GetComponent<Text>());
                row.startTime = Node("startTime", item, typeof(Text)).GetComponent<Text>();
                var highlighter = Node("highlighter", item);
                highlighter.SetActive(false);
                Set(row, "highlighter", highlighter);
                return item;
            });
            return Resources.Load<GameObject>("UI/ItemListCourse").GetComponent<UIItemListCourse>();
        }

        /// <summary>A booked rider's row (UIItemListPlayer): the nickname.</summary>
        static UIScrollItemBase PlayerRowPrefab()
        {
            EngineHost.RegisterPrefab("UI/ItemListPlayer", () =>
            {
                var item = Node("ItemListPlayer", null, typeof(Button), typeof(UIItemListPlayer));
                Set(item.GetComponent<UIItemListPlayer>(), "btnClick", item.GetComponent<Button>());
                Set(item.GetComponent<UIItemListPlayer>(), "Nickname", Node("Nickname", item, typeof(Text)).GetComponent<Text>());
                return item;
            });
            return Resources.Load<GameObject>("UI/ItemListPlayer").GetComponent<UIItemListPlayer>();
        }
    }
}
