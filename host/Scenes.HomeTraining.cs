using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The training list's own parts (MapTrainningScreen, mode 4; its course list and home's button are in
        /// HomeSubscription): the canvas Start sorts, the ghost list with its row prefab, the sort and NPC switches, the
        /// race buttons (the ghost one tinted through its icon and label), the loading overlay, and both course maps
        /// (CourseMaps).</summary>
        static void HomeTraining(GameObject canvas)
        {
            var screen = canvas.transform.Find("trainingScreen").gameObject;
            var training = screen.GetComponent<MapTrainningScreen>();
            Node("Canvas", screen, typeof(Canvas));
            Set(training, "scrollGhost", Scroll<UIScrollBase>("ghostScroll", screen, GhostRowPrefab()));
            foreach (var toggle in new[] { "toggleSortName", "toggleSortTime", "npcToggle" })
                Set(training, toggle, OnOff(toggle, screen));
            foreach (var (button, label) in new[] { ("btnDownload", "ダウンロード"), ("btnBack", "戻る"), ("btnRace", "ライドスタート") })
                Set(training, button, Label(Node(button, screen, typeof(Button)), label).GetComponent<Button>());
            var ghostRace = Node("btnRaceWithGhost", screen, typeof(Button));
            Node("icon", ghostRace, typeof(Image));
            Node("Text", ghostRace, typeof(Text)).GetComponent<Text>().text = "ゴーストとライド";
            Set(training, "btnRaceWithGhost", ghostRace.GetComponent<Button>());
            var loading = Node("loading", screen);
            loading.SetActive(false);
            Set(training, "loading", loading);

            CourseMaps(screen, training);
        }

        /// <summary>A map screen's two course maps: the Mapbox view (MapboxComponent, the map with its pan and point
        /// spawner, the screen's MapControl over the camera pivot, the map image whose pointer enter and exit let them
        /// drag) and the Online Maps one (OnlineMapsComponent over the scene's Online Maps object, zooming while the
        /// pointer is over the map image, a MouseTargetUI); app_config's USE_MAP_BOX picks which one draws.</summary>
        static (MapboxComponent, OnlineMapsComponent) CourseMaps(GameObject screen, CourseMapScreen owner)
        {
            // The camera the map is seen through, on the pivot that MapControl pans and the start focus moves.
            var pivot = Node("camPivot", screen);
            var camera = Node("mapCamera", pivot, typeof(Camera), typeof(IsCameraMap)).GetComponent<Camera>();
            var control = screen.AddComponent<MapControl>();
            control.camPivot = pivot.transform;

            var mapbox = Node("mapbox", screen, typeof(MapboxComponent)).GetComponent<MapboxComponent>();
            var map = Node("map", mapbox.gameObject, typeof(Mapbox.Unity.Map.AbstractMap), typeof(MapBoxPan), typeof(MapBoxDisplayPointSpawner));
            var pan = map.GetComponent<MapBoxPan>();
            Set(pan, "_mapManager", map.GetComponent<Mapbox.Unity.Map.AbstractMap>());
            pan._referenceCamera = camera;
            Set(map.GetComponent<MapBoxDisplayPointSpawner>(), "_map", map.GetComponent<Mapbox.Unity.Map.AbstractMap>());
            Set(mapbox, "course", owner);
            Set(mapbox, "mapbox", map.GetComponent<Mapbox.Unity.Map.AbstractMap>());
            Set(mapbox, "MapCamera", camera);
            Set(mapbox, "prefab", Resources.Load<GameObject>("UI/MapMarker"));
            Set(mapbox, "textures", new[] { BlankSprite("start"), BlankSprite("finish"), BlankSprite("startFinish") });
            Set(mapbox, "CPPrefab", Asset("UI/Checkpoint", typeof(Checkpoint)));
            Set(mapbox, "LinesOnMap", Node("LinesOnMap", mapbox.gameObject, typeof(LineRenderer), typeof(TubeRenderer)).GetComponent<LineRenderer>());
            Set(owner, "mapbox", mapbox);
            var image = Node("mapImage", screen, typeof(RawImage), typeof(MapboxRawImageTouchForwarder), typeof(MouseTargetUI));
            Set(image.GetComponent<MapboxRawImageTouchForwarder>(), "mapboxPan", pan);
            Set(image.GetComponent<MapboxRawImageTouchForwarder>(), "mapControl", control);

            var online = Node("onlineMap", screen, typeof(OnlineMapsComponent)).GetComponent<OnlineMapsComponent>();
            online.course = owner;
            online.container = Node("container", online.gameObject).GetComponent<RectTransform>();
            online.lines = Node("lines", online.gameObject, typeof(UILineRenderer)).GetComponent<UILineRenderer>();
            online.lines.Points = new[] { Vector2.zero, Vector2.one };
            online.LinesOnMap = Node("LinesOnMap", online.gameObject, typeof(LineRenderer)).GetComponent<LineRenderer>();
            online.prefab = Resources.Load<GameObject>("UI/MapMarker");
            Set(owner, "map", online);
            // The start and finish points (MapboxComponent makes them from CPPrefab), the pan's and the control's
            // MapboxComponent (its Start hands itself on) and the Online Maps view's event screen stay empty.
            LeaveEmpty(mapbox, "STPoint", "FSPoint");
            LeaveEmpty(pan, "mapboxComponent");
            LeaveEmpty(control, "mapboxComponent");
            LeaveEmpty(online, "eventMapScreen");
            return (mapbox, online);
        }

        /// <summary>Fields left empty in the inspector: once the scene is built, the blank objects the fill gave them
        /// (children named after the fields) go.</summary>
        static void LeaveEmpty(Component owner, params string[] fields)
        {
            void Empty(UnityEngine.SceneManagement.Scene scene)
            {
                EngineHost.SceneBuilt -= Empty;
                foreach (var field in fields)
                {
                    Object.Destroy(owner.transform.Find(field).gameObject);
                    Set(owner, field, null);
                }
            }
            EngineHost.SceneBuilt += Empty;
        }

        /// <summary>An on/off switch (OnOffToggle) that its button flips, off at first.</summary>
        static OnOffToggle OnOff(string name, GameObject parent)
        {
            var node = Label(Node(name, parent, typeof(Button), typeof(OnOffToggle)), name);
            var toggle = node.GetComponent<OnOffToggle>();
            var on = Node("on", node);
            on.SetActive(false);
            Set(toggle, "on", on);
            Set(toggle, "off", Node("off", node));
            EngineHost.AddPersistentListener(node.GetComponent<Button>().onClick, toggle, nameof(OnOffToggle.OnChange));
            return toggle;
        }

        /// <summary>A ghost row (UIItemListGhost): its rank, name, time and avatar.</summary>
        static UIScrollItemBase GhostRowPrefab()
        {
            EngineHost.RegisterPrefab("UI/ItemListGhost", () =>
            {
                var item = Node("ItemListGhost", null, typeof(Image), typeof(Button), typeof(UIItemListGhost));
                var row = item.GetComponent<UIItemListGhost>();
                Set(row, "btnClick", item.GetComponent<Button>());
                item.GetComponent<Button>().image = item.GetComponent<Image>();
                foreach (var text in new[] { "NumberText", "txtName", "txtTime" })
                    Set(row, text, Node(text, item, typeof(Text)).GetComponent<Text>());
                Set(row, "avatar", Node("avatar", item, typeof(Image)).GetComponent<Image>());
                return item;
            });
            return Resources.Load<GameObject>("UI/ItemListGhost").GetComponent<UIItemListGhost>();
        }
    }
}
