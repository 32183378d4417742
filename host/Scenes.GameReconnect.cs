using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>GameScene's disconnect screen (hidden until the game room drops) with its reconnect button, and
        /// the result screens' share page: the web view under WebviewObj (the share buttons and the web view's images
        /// are the fields' blank objects).</summary>
        static void GameReconnect(GameObject canvas)
        {
            var disconnect = Node("DisconnectScreen", canvas, typeof(DisconnectScreen));
            Set(disconnect.GetComponent<DisconnectScreen>(), "btnReconnect", Label(Node("btnReconnect", disconnect, typeof(Button)), "再接続").GetComponent<Button>());
            disconnect.SetActive(false);
            foreach (var result in new[] { "canvasResult", "canvasResultShareRide" })
                Node("webView", canvas.transform.Find(result + "/WebviewObj").gameObject, typeof(Vuplex.WebView.CanvasWebViewPrefab));
        }
    }
}
