using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The option screen (OptionCanvas): the music and effect sliders, the resolution list, the window and
        /// full-screen toggles of one group (full screen on), OK that saves and closes, the licence, end-game and log-out
        /// (WELVOVEX_quit) buttons, the IME fixer on the code field; and the licence screen's button back to it. In
        /// HomeScene the licence screen is ScreenManager's: the inspector leaves screenLicense empty.</summary>
        static void HomeOption(GameObject canvas)
        {
            var screen = canvas.transform.Find("optionScreen").gameObject;
            var option = OptionScreen(screen);
            var ok = Label(Node("btnOK", screen, typeof(Button)), "OK").GetComponent<Button>();
            EngineHost.AddPersistentListener(ok.onClick, canvas.GetComponentInChildren<ScreenManager>(true), nameof(ScreenManager.OpenOptionScreen), false);
            Set(option, "btnOK", ok);

            var license = canvas.transform.Find("license").gameObject;
            EngineHost.AddPersistentListener(Label(Node("btnClose", license, typeof(Button)), "閉じる").GetComponent<Button>().onClick,
                option, nameof(OptionCanvas.OpenLicense), true);
            void LeaveEmpty(UnityEngine.SceneManagement.Scene scene)
            {
                EngineHost.SceneBuilt -= LeaveEmpty;
                Set(option, "screenLicense", null);
            }
            EngineHost.SceneBuilt += LeaveEmpty;
        }

        /// <summary>The option screen's own controls (HomeScene's and LiveStreamScene's): the sliders, the resolution list,
        /// the screen mode toggles, the code field, the licence, end-game and log-out buttons.</summary>
        static OptionCanvas OptionScreen(GameObject screen)
        {
            var option = screen.GetComponent<OptionCanvas>();
            foreach (var slider in new[] { "musicSlider", "soundSlider" })
                Set(option, slider, Node(slider, screen, typeof(Slider)).GetComponent<Slider>());
            var resolution = Node("resolutionDropDown", screen, typeof(Dropdown)).GetComponent<Dropdown>();
            resolution.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("1080p"), new Dropdown.OptionData("720p"), new Dropdown.OptionData("576p") };
            Set(option, "resolutionDropDown", resolution);
            var mode = Node("ScreenMode", screen, typeof(ToggleGroup));
            Set(option, "ScreenMode", mode);
            var window = Label(Node("windowToggle", mode, typeof(Toggle)), "ウィンドウ").GetComponent<Toggle>();
            var fullScreen = Label(Node("fullScreenToggle", mode, typeof(Toggle)), "フルスクリーン").GetComponent<Toggle>();
            fullScreen.isOn = true;
            window.group = fullScreen.group = mode.GetComponent<ToggleGroup>();
            Set(option, "windowToggle", window);
            Set(option, "fullScreenToggle", fullScreen);
            Set(option, "giftCodeInputField", Node("giftCodeInputField", screen, typeof(InputField), typeof(IMEFixer)).GetComponent<InputField>());

            EngineHost.AddPersistentListener(Label(Node("btnLicense", screen, typeof(Button)), "ライセンス").GetComponent<Button>().onClick,
                option, nameof(OptionCanvas.OpenLicense), false);
            EngineHost.AddPersistentListener(Label(Node("btnEndGame", screen, typeof(Button)), "ゲーム終了").GetComponent<Button>().onClick,
                option, nameof(OptionCanvas.EndGameClick));
            var logout = Label(Node("btnLogout", screen, typeof(Button), typeof(WELVOVEX_quit)), "ログアウト");
            EngineHost.AddPersistentListener(logout.GetComponent<Button>().onClick, logout.GetComponent<WELVOVEX_quit>(), nameof(WELVOVEX_quit.Logout));
            return option;
        }
    }
}
