using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The event and race map screens (MapEventScreen, MapRaceScreen: the course list with its row
        /// prefab, the register, cancel and spectate buttons, the loading overlay, the back button and the course
        /// map, OnlineMapsComponent, over the scene's one Online Maps object), each opened by its home button.</summary>
        static void HomeEventMaps(GameObject canvas)
        {
            // The map the screens' OnlineMapsComponent reads through the Online Maps instances.
            Node("OnlineMaps", null, typeof(OnlineMaps), typeof(OnlineMapsTileSetControl), typeof(OnlineMapsCameraOrbit));
            // The riders' keeper, which the map screens clear on opening; it lives on across scenes (its own
            // Awake), its rider prefab an asset (Scenes.Game.cs).
            var riders = Node("PlayerManager", null, typeof(PlayerManager));
            Set(riders.GetComponent<PlayerManager>(), "playerPrefab", RiderPrefab().GetComponent<PlayerController>());
            var screens = canvas.GetComponentInChildren<ScreenManager>(true);
            var home = canvas.transform.Find("homeScreen").gameObject;
            // The home buttons' inspector listeners: the ScreenManager call (which hides the home screen and sets
            // the mode) and the screen's activation, which that call leaves to the inspector.
            foreach (var (button, field, method, text) in new[]
            {
                ("btnEvent", "eventScreen", nameof(ScreenManager.OpenMapEventScreen), "イベント"),
                ("btnRace", "raceScreen", nameof(ScreenManager.OpenMapRaceScreen), "レース"),
            })
            {
                var screen = canvas.transform.Find(field).gameObject;
                var open = Label(Node(button, home, typeof(Button)), text).GetComponent<Button>();
                Set(home.GetComponent<HomeScreen>(), button, open);
                EngineHost.AddPersistentListener(open.onClick, screens, method, true);
                EngineHost.AddPersistentListener(open.onClick, screen, nameof(GameObject.SetActive), true);
                EventMapScreen(screen, field == "eventScreen" ? EventRowPrefab() : RaceRowPrefab());
            }
        }

        /// <summary>A map screen's own parts: its canvas (Start sorts it), the list, the buttons whose image and
        /// label turn grey at capacity, the spectate overlay and the map.</summary>
        static void EventMapScreen(GameObject screen, UIScrollItemBase rowPrefab)
        {
            screen.AddComponent<Canvas>();
            var component = screen.GetComponent<EventMapScreen>();
            var list = Scroll<UIScrollBase>("list", screen, rowPrefab);
            Set(component, "scroll", list);
            foreach (var (button, text) in new[] { ("btnRegister", "参加登録"), ("btnCancelRegister", "登録取消"), ("btnSpectator", "観戦"), ("BackToHome", "ホームへ") })
                Set(component, button, Label(Node(button, screen, typeof(Image), typeof(Button)), text).GetComponent<Button>());
            var loading = Node("loading", screen);
            loading.SetActive(false);
            Set(component, "loading", loading);
            var map = Node("map", screen, typeof(OnlineMapsComponent)).GetComponent<OnlineMapsComponent>();
            map.eventMapScreen = component;
            map.container = Node("container", map.gameObject).GetComponent<RectTransform>();
            // The route line as laid in the inspector: the start marker's angle reads its first two points.
            map.lines = Node("lines", map.gameObject, typeof(UILineRenderer)).GetComponent<UILineRenderer>();
            map.lines.Points = new[] { Vector2.zero, Vector2.one };
            // The marker prefab: a UI object whose Population text takes the point's altitude.
            EngineHost.RegisterPrefab("UI/MapMarker", () =>
            {
                var marker = Node("MapMarker", null, typeof(RectTransform));
                Node("Population", marker, typeof(Text));
                return marker;
            });
            map.prefab = Resources.Load<GameObject>("UI/MapMarker");
            Set(component, "map", map);
            // Its course screen field stays empty in the inspector (the event screen is the one it reads): the
            // blank course screen the fill gives it goes before it ever wakes.
            void LeaveEmpty(UnityEngine.SceneManagement.Scene scene)
            {
                EngineHost.SceneBuilt -= LeaveEmpty;
                Object.Destroy(map.course.gameObject);
                map.course = null;
            }
            EngineHost.SceneBuilt += LeaveEmpty;
        }

        /// <summary>The event row (UIItemListEventImage): the event's image and the frame shown while selected.</summary>
        static UIScrollItemBase EventRowPrefab()
        {
            EngineHost.RegisterPrefab("UI/EventItem", () =>
            {
                var item = Node("EventItem", null, typeof(Image), typeof(Button), typeof(UIItemListEventImage));
                var row = item.GetComponent<UIItemListEventImage>();
                Set(row, "btnClick", item.GetComponent<Button>());
                Set(row, "EventImage", Node("EventImage", item, typeof(Image), typeof(LoadOnlineImageToCanvas)).GetComponent<LoadOnlineImageToCanvas>());
                var selected = Node("Selected", item);
                selected.SetActive(false);
                Set(row, "Selected", selected);
                return item;
            });
            return Resources.Load<GameObject>("UI/EventItem").GetComponent<UIItemListEventImage>();
        }

        /// <summary>The race row (UIItemListEvent): the race's name and its five rating stars, hidden until set.</summary>
        static UIScrollItemBase RaceRowPrefab()
        {
            EngineHost.RegisterPrefab("UI/RaceItem", () =>
            {
                var item = Node("RaceItem", null, typeof(Image), typeof(Button), typeof(UIItemListEvent));
                var row = item.GetComponent<UIItemListEvent>();
                Set(row, "btnClick", item.GetComponent<Button>());
                Set(row, "text", Node("text", item, typeof(Text)).GetComponent<Text>());
                var stars = new List<GameObject>();
                for (var i = 1; i <= 5; i++)
                {
                    var star = Node("star" + i, item, typeof(Image));
                    star.SetActive(false);
                    stars.Add(star);
                }
                Set(row, "stars", stars);
                return item;
            });
            return Resources.Load<GameObject>("UI/RaceItem").GetComponent<UIItemListEvent>();
        }
    }
}
