using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>TopScene's music download popup (UpdateSound, which SoundManager finds there): its backdrop, the
        /// question with the update button (shown when the server lists music not yet saved) and the progress panel,
        /// both closed until then.</summary>
        static void UpdateSoundPopup(GameObject canvas)
        {
            var popup = Node("updateSound", canvas, typeof(Image), typeof(UpdateSound));
            var update = popup.GetComponent<UpdateSound>();
            popup.GetComponent<Image>().enabled = false;
            Set(update, "imgBackGround", popup.GetComponent<Image>());
            var container = Node("container", popup);
            Set(update, "btnUpdate", Label(Node("btnUpdate", container, typeof(Button)), "ダウンロード").GetComponent<Button>());
            container.SetActive(false);
            Set(update, "container", container);
            var panel = Node("downloadPanel", popup);
            Set(update, "progressSlider", Node("progressSlider", panel, typeof(Slider)).GetComponent<Slider>());
            Set(update, "txtProgress", Node("txtProgress", panel, typeof(Text)).GetComponent<Text>());
            panel.SetActive(false);
            Set(update, "downloadPanel", panel);
        }
    }
}
