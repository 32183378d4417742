using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>GameScene, the ride: the game controller and its canvases (the count-down under its
        /// CountDownUIControl, the result screens), the course builder (CourseDataEncoder: its point and line), the
        /// course video (ProcessVideo over a VideoPlayer that plays an address), the main camera with the video's
        /// canvas, and the SceneContext with the InGame installer.</summary>
        static void GameScene()
        {
            LongLived();
            Node("EventSystem", null, typeof(UnityEngine.EventSystems.EventSystem), typeof(UnityEngine.EventSystems.StandaloneInputModule));
            var installer = Node("InGameInstaller", null, typeof(InGameInstaller)).GetComponent<InGameInstaller>();
            Node("SceneContext", null, typeof(SceneContext)).GetComponent<SceneContext>().Installers.Add(installer);

            var camera = Node("Main Camera", null, typeof(Camera));
            camera.tag = "MainCamera";
            Node("canvasVideo", camera, typeof(Canvas));

            var encoder = Node("CourseDataEncoder", null, typeof(CourseDataEncoder)).GetComponent<CourseDataEncoder>();
            encoder.pointDebug = Asset("Models/PointDebug");
            encoder.line = Node("line", encoder.gameObject, typeof(LineRenderer)).GetComponent<LineRenderer>();
            encoder.altitudeChart = Node("altitudeChart", encoder.gameObject, typeof(AltitudeChartComponent)).GetComponent<AltitudeChartComponent>();
            encoder.altitudeChart.prefabLine = Asset("Models/AltitudeLine", typeof(LineRenderer));

            var video = Node("ProcessVideo", null, typeof(VideoPlayer), typeof(ProcessVideo));
            video.GetComponent<VideoPlayer>().source = VideoSource.Url;
            video.GetComponent<VideoPlayer>().playOnAwake = false;

            var canvas = Node("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
            var game = Node("GameController", canvas, typeof(GameController)).GetComponent<GameController>();
            Set(game, "processVideo", video.GetComponent<ProcessVideo>());
            // The count-down's digit image takes the sprite of each second left (1 to 5).
            var countDown = Node("countDown", canvas, typeof(CountDownUIControl));
            Set(countDown.GetComponent<CountDownUIControl>(), "count", Node("count", countDown, typeof(Image)).GetComponent<Image>());
            Set(countDown.GetComponent<CountDownUIControl>(), "listImageCount", new System.Collections.Generic.List<Sprite>
                { BlankSprite("count1"), BlankSprite("count2"), BlankSprite("count3"), BlankSprite("count4"), BlankSprite("count5") });
            Set(game, "textCountStart", Node("textCountStart", countDown, typeof(Text)).GetComponent<Text>());
            Set(game, "textCountTime", Node("textCountTime", Node("countTime", canvas), typeof(Text)).GetComponent<Text>());
            Set(game, "textCurrentRank", Node("textCurrentRank", Node("currentRank", canvas), typeof(Text)).GetComponent<Text>());
            var view = Node("viewForPlayer", null, typeof(View360));
            Node("camera", view, typeof(CameraRotation));
            Set(game, "viewForPlayer", view);
            // The free spectator's object, shown while a spectator follows no rider. The scene object that hands it over
            // with setSpectator has no script among ours, so the scene hands it over here.
            game.setSpectator(Node("Spectator", null));
            // The stats panel's background is a UI object (its size and place are set by mode).
            var stats = Node("newStatsComponent", canvas, typeof(NewStatsComponent)).GetComponent<NewStatsComponent>();
            Set(stats, "BGImage", Node("BGImage", stats.gameObject, typeof(Image)));
            Set(game, "newStatsComponent", stats);
            // The riders' list (its own canvas, hidden for a lone rider): its first child holds the list mark, its rows come from the row prefab; no row is
            // selected until a rider joins.
            var list = Node("listPlayerPanel", canvas, typeof(Canvas), typeof(ListPlayerPanel)).GetComponent<ListPlayerPanel>();
            Node("mark", Node("listPlayerMark", list.gameObject));
            Set(list, "container", Node("container", list.gameObject).transform);
            Set(list, "prefab", PlayerRowPrefab("Prefabs/PlayerItem"));
            Set(list, "shareRidePrefab", PlayerRowPrefab("Prefabs/PlayerItemShareRide"));
            Set(game, "listPlayerPanel", list);
            // No row is selected and no rider followed (the hidden currentView) until the ride sets them.
            void NoRowSelected(UnityEngine.SceneManagement.Scene scene)
            {
                EngineHost.SceneBuilt -= NoRowSelected;
                Object.DestroyImmediate(list.CurrentPlayerSelected.gameObject);
                Set(list, "currentPlayer", null);
                Object.DestroyImmediate(game.currentView);
                game.currentView = null;
            }
            EngineHost.SceneBuilt += NoRowSelected;
            // The demo buttons (shown to a test rider with no device) and the menu: its button (first child), the
            // panel's end button and the confirmation that ends the ride.
            var demo = Node("groupControllerDemo", canvas);
            EngineHost.AddPersistentListener(Label(Node("btnSpeedUp", demo, typeof(Button)), "+").GetComponent<Button>().onClick, game, nameof(GameController.SpeedUp));
            EngineHost.AddPersistentListener(Label(Node("btnSpeedDown", demo, typeof(Button)), "-").GetComponent<Button>().onClick, game, nameof(GameController.SpeedDown));
            Set(game, "groupControllerDemo", demo);
            var menu = Node("Menu", canvas, typeof(Menu)).GetComponent<Menu>();
            EngineHost.AddPersistentListener(Label(Node("btnMenu", menu.gameObject, typeof(Button)), "メニュー").GetComponent<Button>().onClick, menu, nameof(Menu.OpenMenu));
            var panel = Node("menu", menu.gameObject);
            panel.SetActive(false);
            Set(menu, "menu", panel);
            EngineHost.AddPersistentListener(Label(Node("btnEnd", panel, typeof(Button)), "終了").GetComponent<Button>().onClick, menu, nameof(Menu.showConfirmEnd));
            var confirm = Node("popupEnd", menu.gameObject);
            confirm.SetActive(false);
            Set(menu, "popupEnd", confirm);
            EngineHost.AddPersistentListener(Label(Node("btnYes", confirm, typeof(Button)), "はい").GetComponent<Button>().onClick, menu, nameof(Menu.EndGame));
            Set(game, "gameMenu", menu);
            foreach (var field in new[] { "canvasResult", "canvasResultShareRide" })
            {
                var result = Node(field, canvas, typeof(Canvas), typeof(ResultScreen));
                result.SetActive(false);
                var screen = result.GetComponent<ResultScreen>();
                Set(screen, "btnBack", Label(Node("btnBack", result, typeof(Button)), "ホームへ").GetComponent<Button>());
                // The share page's web view with its close button; the places seen on the ride over the video's clock.
                var web = Node("WebviewObj", result);
                Node("btnCloseWebView", web, typeof(Button));
                Set(screen, "WebviewObj", web);
                // A result row's rider is set by the screen; its rank, name and time are three texts.
                EngineHost.RegisterPrefab("Prefabs/PlayerResultSlot", () =>
                {
                    var row = Node("PlayerResultSlot", null, typeof(PlayerResultSlot));
                    foreach (var text in new[] { "txtRank", "txtName", "txtTime" })
                        Set(row.GetComponent<PlayerResultSlot>(), text, Node(text, row, typeof(Text)).GetComponent<Text>());
                    return row;
                });
                var slot = Resources.Load<GameObject>("Prefabs/PlayerResultSlot");
                LeaveUnset(slot.GetComponent<PlayerResultSlot>(), "bikePlayer");
                Set(screen, "playerResultSlot", slot);
                Set(screen, "famousPlace", Node("famousPlace", result, typeof(VideoTimeService), typeof(FamousPlaceViewModel)).GetComponent<FamousPlaceViewModel>());
                Set(game, field, result.GetComponent<Canvas>());
            }
            GameReconnect(canvas);
            GameWays(canvas, game);
            GameGhosts(canvas, video);
            GameItems(canvas, game);
            GameVoice(game);
            GameHud(canvas, game, stats, list);
        }
    

        /// <summary>The ride's rider (PlayerManager's prefab): its controller, bike, model, map marker and wind; the model's
        /// name anchor holds the plane under the rider.</summary>
        static PlayerController RiderPrefab()
        {
            EngineHost.RegisterPrefab("Prefabs/Player", () =>
            {
                var rider = Node("Player", null, typeof(PlayerController), typeof(BikePlayer), typeof(ModelPlayerComponent),
                    typeof(PositionPlayerOnMapComponent), typeof(PlayerWindComponent));
                var anchor = Node("posPlayer", rider);
                Node("Plane", anchor);
                Set(rider.GetComponent<ModelPlayerComponent>(), "posPlayer", anchor.transform);
                return rider;
            });
            var prefab = Resources.Load<GameObject>("Prefabs/Player");
            // The rider's name label is made for it on the ride (BikePlayer.SetDataInit), not in the prefab.
            LeaveUnset(prefab.GetComponent<BikePlayer>(), "info");
            return prefab.GetComponent<PlayerController>();
        }

        /// <summary>A prefab's field the inspector leaves empty: the blank object the field rule made for it is removed.</summary>
        static void LeaveUnset(Component component, string field)
        {
            var value = (Component)component.GetType().GetField(field).GetValue(component);
            if (value) Object.DestroyImmediate(value.gameObject);
            Set(component, field, null);
        }

        /// <summary>A row of the riders' list: a button with its image, the rider's texts and the like button.</summary>
        static GameObject PlayerRowPrefab(string path)
        {
            EngineHost.RegisterPrefab(path, () => PlayerRow(Node(path.Substring(path.LastIndexOf('/') + 1), null, typeof(RectTransform), typeof(Image), typeof(Button), typeof(PlayerItem))));
            return Resources.Load<GameObject>(path);
        }
    }
}
