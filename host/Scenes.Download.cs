using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The download screen prefab on every map screen of HomeScene that has the field (the course maps and
        /// the event and race maps), which instantiate it under their own canvas.</summary>
        static void HomeDownload(GameObject canvas)
        {
            var prefab = DownloadScreenPrefab();
            foreach (var screen in canvas.GetComponentsInChildren<CourseMapScreen>(true))
                Set(screen, "downloadScreenPrefab", prefab);
            foreach (var screen in canvas.GetComponentsInChildren<EventMapScreen>(true))
                Set(screen, "downloadScreenPrefab", prefab);
            foreach (var screen in canvas.GetComponentsInChildren<SRCourseDetail>(true))
                Set(screen, "downloadScreenPrefab", prefab);
        }

        /// <summary>The course video download screen (DownloadScreen): the course's name and overview, a row per
        /// resolution, the download button (DownloadFile, as the inspector wires it), a close button, and the progress
        /// view (LoadingDataView) hidden until a download starts, its back button cancelling.</summary>
        static DownloadScreen DownloadScreenPrefab()
        {
            EngineHost.RegisterPrefab("UI/DownloadScreen", () =>
            {
                var root = Node("downloadScreen", null, typeof(RectTransform), typeof(DownloadScreen));
                var screen = root.GetComponent<DownloadScreen>();
                Set(screen, "textName", Node("textName", root, typeof(Text)).GetComponent<Text>());
                Set(screen, "textContent", Node("textContent", root, typeof(Text)).GetComponent<Text>());
                Set(screen, "scroll", Scroll<UIScrollBase>("scroll", root, DownloadRowPrefab()));
                var download = Label(Node("btnDownload", root, typeof(Button)), "ダウンロード").GetComponent<Button>();
                EngineHost.AddPersistentListener(download.onClick, screen, nameof(DownloadScreen.DownloadFile));
                Set(screen, "btnDownload", download);
                var close = Label(Node("btnClose", root, typeof(Button)), "閉じる").GetComponent<Button>();
                EngineHost.AddPersistentListener(close.onClick, root, nameof(GameObject.SetActive), false);

                var view = Node("view", root, typeof(LoadingDataView));
                Set(view.GetComponent<LoadingDataView>(), "percentText", Node("percentText", view, typeof(Text)).GetComponent<Text>());
                Set(view.GetComponent<LoadingDataView>(), "statusText", Node("statusText", view, typeof(Text)).GetComponent<Text>());
                Set(view.GetComponent<LoadingDataView>(), "process", Node("process", view, typeof(Slider)).GetComponent<Slider>());
                view.GetComponent<LoadingDataView>().btnBack = Label(Node("btnBack", view, typeof(Button)), "").GetComponent<Button>();
                view.SetActive(false);
                Set(screen, "view", view.GetComponent<LoadingDataView>());
                return root;
            });
            return Resources.Load<GameObject>("UI/DownloadScreen").GetComponent<DownloadScreen>();
        }

        /// <summary>A resolution row (UIItemDownload): its toggle, its quality and its size.</summary>
        static UIScrollItemBase DownloadRowPrefab()
        {
            EngineHost.RegisterPrefab("UI/DownloadItem", () =>
            {
                var item = Node("DownloadItem", null, typeof(RectTransform), typeof(Image), typeof(UIItemDownload));
                var row = item.GetComponent<UIItemDownload>();
                Set(row, "bg", item.GetComponent<Image>());
                Set(row, "toggle", Node("toggle", item, typeof(Toggle)).GetComponent<Toggle>());
                Set(row, "typeVid", Node("typeVid", item, typeof(Text)).GetComponent<Text>());
                Set(row, "sizeVid", Node("sizeVid", item, typeof(Text)).GetComponent<Text>());
                return item;
            });
            return Resources.Load<GameObject>("UI/DownloadItem").GetComponent<UIItemDownload>();
        }
    }
}
