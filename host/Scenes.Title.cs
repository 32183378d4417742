using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>TitleScene (build index 0): start, login, forgotten password, update.</summary>
        static void TitleScene()
        {
            var canvas = UIScene();

            // StartScreen and LoginScreen share this one object and its children.
            var title = Node("Title", canvas, typeof(StartScreen), typeof(LoginScreen));
            // LoginScreen.Awake takes the background image from the first child.
            Node("BG", title, typeof(Image));
            var titleBG = Node("titleBG", title, typeof(Image));
            // The cover over the title until its background has been downloaded.
            var titleBGLoading = Node("titleBGLoading", title, typeof(Image));
            // The cover gets an 8×8 sprite named "loading", so show lists it as "[image loading]".
            titleBGLoading.GetComponent<Image>().sprite = Sprite.Create(new Texture2D(8, 8) { name = "loading" }, new Rect(0, 0, 8, 8), Vector2.zero);
            var loading = Node("loading", title, typeof(Image));
            // This one loading cover is shared by LoginScreen, ForgetPasswordScreen and
            // StartScreen, and starts hidden.
            loading.SetActive(false);

            var loginPanel = Node("loginPanel", title);
            var login = title.GetComponent<LoginScreen>();
            foreach (var input in new[] { "inputUserID", "inputPassword" })
                Set(login, input, Node(input, loginPanel, typeof(InputField)).GetComponent<InputField>());
            Set(login, "toggleRememberMe", Node("toggleRememberMe", loginPanel, typeof(Toggle)).GetComponent<Toggle>());
            foreach (var button in new[] { "btnLogin", "btnResetPassword", "btnRegister", "showPassword", "Twitter", "Facebook", "Google" })
                Set(login, button, Label(Node(button, loginPanel, typeof(Button)), button).GetComponent<Button>());
            loginPanel.SetActive(false);

            var webview = Node("WebviewObj", title);
            var closeWebView = Label(Node("btnCloseWebView", webview, typeof(Button)), "閉じる");
            EngineHost.AddPersistentListener(closeWebView.GetComponent<Button>().onClick, login, nameof(LoginScreen.CloseWebView));
            Node("webView", webview, typeof(Vuplex.WebView.CanvasWebViewPrefab));
            webview.SetActive(false);
            Set(login, "WebviewObj", webview);

            var resetPW = Node("resetPWPanel", title, typeof(Image), typeof(ForgetPasswordScreen));
            // The list order is the order of the steps.
            var panels = new List<GameObject>
            {
                Node("panel_0", resetPW, typeof(PW_Getmail)),
                Node("panel_1", resetPW, typeof(PW_Getmail)),
                Node("panel_2", resetPW, typeof(PW_GetPassword)),
                // The last panel: the password has been changed, the sign-in follows.
                Node("panel_3", resetPW),
            };
            // Only the first step starts visible.
            for (var i = 1; i < panels.Count; i++) panels[i].SetActive(false);
            Set(resetPW.GetComponent<ForgetPasswordScreen>(), "listPanel", panels);
            // The send button's label turns to 再発行 at the new-password panel.
            Set(resetPW.GetComponent<ForgetPasswordScreen>(), "SendRequest", Label(Node("SendRequest", resetPW, typeof(Button)), "送信").GetComponent<Button>());
            Set(resetPW.GetComponent<ForgetPasswordScreen>(), "loading", loading);
            resetPW.SetActive(false);
            Set(login, "resetPWPanel", resetPW);
            Set(login, "loading", loading);

            var start = title.GetComponent<StartScreen>();
            Set(start, "loginPanel", loginPanel);
            Set(start, "loading", loading);
            Set(start, "titleBG", titleBG.GetComponent<Image>());
            Set(start, "titleBGLoading", titleBGLoading);
            var remember = Node("rememberMePanel", title);
            Set(start, "txtNickName", Node("txtNickName", remember, typeof(Text)).GetComponent<Text>());
            Set(start, "imgIcon", Node("imgIcon", remember, typeof(Image)).GetComponent<Image>());
            Set(start, "btnStart", Label(Node("btnStart", remember, typeof(Button)), "スタート").GetComponent<Button>());
            Set(start, "btnChangeAccount", Label(Node("btnChangeAccount", remember, typeof(Button)), "アカウント変更").GetComponent<Button>());
            remember.SetActive(false);
            Set(start, "rememberMePanel", remember);
            var notRemember = Node("notRememberMePanel", title);
            Set(start, "btnLogin", Label(Node("btnLogin", notRemember, typeof(Button)), "ログイン").GetComponent<Button>());
            notRemember.SetActive(false);
            Set(start, "notRememberMePanel", notRemember);

            // The update panel is a child of the canvas, not of Title, so it stays active when
            // Title is hidden.
            var update = Node("updatePanel", canvas, typeof(UpdateScreen));
            var container = Node("container", update);
            foreach (var text in new[] { "txtTitle", "txtContent" })
                Set(update.GetComponent<UpdateScreen>(), text, Node(text, container, typeof(Text)).GetComponent<Text>());
            Set(update.GetComponent<UpdateScreen>(), "btnUpdate", Label(Node("btnUpdate", container, typeof(Button)), "更新").GetComponent<Button>());
            Set(update.GetComponent<UpdateScreen>(), "btnCancel", Label(Node("btnCancel", container, typeof(Button)), "キャンセル").GetComponent<Button>());
            container.SetActive(false);
            Set(update.GetComponent<UpdateScreen>(), "container", container);
            var download = Node("downloadPanel", update);
            Set(update.GetComponent<UpdateScreen>(), "progressSlider", Node("progressSlider", download, typeof(Slider)).GetComponent<Slider>());
            Set(update.GetComponent<UpdateScreen>(), "txtProgress", Node("txtProgress", download, typeof(Text)).GetComponent<Text>());
            Set(update.GetComponent<UpdateScreen>(), "downloadPanel", download);
            Set(start, "updatePanel", update.GetComponent<UpdateScreen>());

            Node("VersionText", canvas, typeof(Text), typeof(ShowVersionText));
        }
    }
}
