using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The share ride's lobby panel (the header's joinSRPanel, closed, carrying its
        /// JoinShareRideController, which MapFreeRideScreen opens once the lobby room is joined): the ready and
        /// cancel buttons whose labels it rewrites, the loading overlay (closed) and the booked riders' list, whose
        /// rows hold the rider's state as their third child. And the home countdown (SharerideCountdown): the
        /// countdown button (closed until a booked ride is found) with its text, and the hider button.</summary>
        static void HomeShareLobby(GameObject canvas)
        {
            var panel = canvas.transform.Find("ScreenManager/templateScreen/joinSRPanel").gameObject;
            var lobby = panel.AddComponent<JoinShareRideController>();
            Set(lobby, "mainPanel", panel);
            foreach (var (name, text) in new[] { ("btnReady", "準備完了"), ("btnCancel", "参加取り消し") })
                Set(lobby, name, Label(Node(name, panel, typeof(Button)), text).GetComponent<Button>());
            var loading = Node("loading", panel);
            loading.SetActive(false);
            Set(lobby, "loading", loading);
            var list = Scroll<UIScrollBase>("playerList", panel, LobbyRowPrefab());
            Set(lobby, "scroll", list);

            var home = canvas.transform.Find("homeScreen").gameObject;
            var countdown = Node("SharerideCountdown", home, typeof(SharerideCountdown)).GetComponent<SharerideCountdown>();
            var button = Node("btnCountdown", countdown.gameObject, typeof(Button));
            Set(countdown, "countdownText", Node("countdownText", button, typeof(Text)).GetComponent<Text>());
            button.SetActive(false);
            Set(countdown, "btnCountdown", button.GetComponent<Button>());
            Set(countdown, "btnShareRideHider", Label(Node("btnShareRideHider", countdown.gameObject, typeof(Button)), "シェアライド").GetComponent<Button>());
        }

        /// <summary>A lobby row (UIItemListPlayer): its button, the nickname, the icon, then the state text.</summary>
        static UIScrollItemBase LobbyRowPrefab()
        {
            EngineHost.RegisterPrefab("UI/LobbyPlayerRow", () =>
            {
                var item = Node("LobbyPlayerRow", null, typeof(UIItemListPlayer), typeof(Image), typeof(Button));
                var row = item.GetComponent<UIItemListPlayer>();
                Set(row, "btnClick", item.GetComponent<Button>());
                Set(row, "Nickname", Node("Nickname", item, typeof(Text)).GetComponent<Text>());
                Set(row, "Avatar", Node("Avatar", item, typeof(Image)).GetComponent<Image>());
                Node("state", item, typeof(Text));
                return item;
            });
            return Resources.Load<GameObject>("UI/LobbyPlayerRow").GetComponent<UIScrollItemBase>();
        }
    }
}
