using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>TopScene (after login): the rider's name and icon over the top background; Watch, Ride, Exit;
        /// TopSceneManager with the archive video list.</summary>
        static void TopScene()
        {
            var canvas = UIScene();

            var top = Node("Top", canvas, typeof(TransitControl));
            var transit = top.GetComponent<TransitControl>();
            Set(transit, "topBG", Node("topBG", top, typeof(Image)).GetComponent<Image>());
            Set(transit, "imgIcon", Node("imgIcon", top, typeof(Image)).GetComponent<Image>());
            Set(transit, "playerName", Node("playerName", top, typeof(Text)).GetComponent<Text>());
            // These buttons are assigned directly; the other references go through Set.
            transit.btnWatch = Label(Node("btnWatch", top, typeof(Button)), "Watch").GetComponent<Button>();
            transit.btnRide = Label(Node("btnRide", top, typeof(Button)), "Ride").GetComponent<Button>();
            transit.btnExit = Label(Node("btnExit", top, typeof(Button)), "Exit").GetComponent<Button>();

            // The manager is a root object outside the canvas; its return value is not needed
            // here.
            TopSceneManagerNode();
            UpdateSoundPopup(canvas);
        }

        /// <summary>TopSceneManager with its archive video list (VimeoVideoController and its player).</summary>
        static GameObject TopSceneManagerNode()
        {
            var manager = Node("TopSceneManager", null, typeof(TopSceneManager));
            var vimeo = Node("VimeoVideoController", manager, typeof(VimeoVideoController)).GetComponent<VimeoVideoController>();
            // The controller's manager is assigned directly; TopSceneManager gets the controller
            // through Set.
            vimeo.manager = Node("VimeoManager", manager, typeof(VimeoManager)).GetComponent<VimeoManager>();
            Set(manager.GetComponent<TopSceneManager>(), "VimeoController", vimeo);
            return manager;
        }
    }
}
