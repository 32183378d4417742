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
            var view = Node("viewForPlayer", null);
            Node("camera", view, typeof(CameraRotation));
            Set(game, "viewForPlayer", view);
            // The stats panel's background is a UI object (its size and place are set by mode).
            var stats = Node("newStatsComponent", canvas, typeof(NewStatsComponent)).GetComponent<NewStatsComponent>();
            Set(stats, "BGImage", Node("BGImage", stats.gameObject, typeof(Image)));
            Set(game, "newStatsComponent", stats);
            // The riders' list: its first child holds the list mark, its rows come from the row prefab; no row is
            // selected until a rider joins.
            var list = Node("listPlayerPanel", canvas, typeof(ListPlayerPanel)).GetComponent<ListPlayerPanel>();
            Node("mark", Node("listPlayerMark", list.gameObject));
            Set(list, "container", Node("container", list.gameObject).transform);
            Set(list, "prefab", PlayerRowPrefab("Prefabs/PlayerItem"));
            Set(list, "shareRidePrefab", PlayerRowPrefab("Prefabs/PlayerItemShareRide"));
            Set(game, "listPlayerPanel", list);
            void NoRowSelected(UnityEngine.SceneManagement.Scene scene)
            {
                EngineHost.SceneBuilt -= NoRowSelected;
                Object.DestroyImmediate(list.CurrentPlayerSelected.gameObject);
                Set(list, "currentPlayer", null);
            }
            EngineHost.SceneBuilt += NoRowSelected;
            foreach (var field in new[] { "canvasResult", "canvasResultShareRide" })
            {
                var result = Node(field, canvas, typeof(Canvas), typeof(ResultScreen));
                result.SetActive(false);
                Set(game, field, result.GetComponent<Canvas>());
            }
        }
    

        /// <summary>A row of the riders' list: a button with its image, the rider's texts and the like button.</summary>
        static GameObject PlayerRowPrefab(string path)
        {
            EngineHost.RegisterPrefab(path, () => Node(path.Substring(path.LastIndexOf('/') + 1), null, typeof(Image), typeof(Button), typeof(PlayerItem)));
            return Resources.Load<GameObject>(path);
        }
    }
}
