using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The home screen's banners (EventPanel: the bundled adverts, and the first online image box,
        /// which the panel clones for each further banner) and its slide of registered events (EventSlideShow with
        /// its slide prefab).</summary>
        static void HomeEvents(GameObject canvas)
        {
            var home = canvas.transform.Find("homeScreen").gameObject;

            var banners = Node("EventPanel", home, typeof(EventPanel));
            var panel = banners.GetComponent<EventPanel>();
            Set(panel, "listAdvert", new List<Sprite> { BlankSprite("advert1"), BlankSprite("advert2") });
            // The advert image and the frame of the online images are named: with the banner box the only Image
            // of the scene, the fill would point every Image field at that box.
            Set(panel, "imgCurrent", Node("imgCurrent", banners, typeof(Image)).GetComponent<Image>());
            var holder = Node("imgHolder", banners, typeof(Image));
            Set(panel, "imgHolder", holder.GetComponent<Image>());
            var box = Node("imgBox", holder, typeof(Image), typeof(Button), typeof(LoadOnlineImageToCanvas));
            Set(panel, "imgBoxs", new List<LoadOnlineImageToCanvas> { box.GetComponent<LoadOnlineImageToCanvas>() });

            var slides = Node("EventSlideShow", home, typeof(EventSlideShow));
            Set(slides.GetComponent<EventSlideShow>(), "itemPrefab", EventSlideItemPrefab());
        }

        /// <summary>The slide prefab (UIItemEventSlide): the event's image, its name, the reserved count and the
        /// countdown, and the button whose label reads register or cancel.</summary>
        static GameObject EventSlideItemPrefab()
        {
            EngineHost.RegisterPrefab("UI/EventSlideItem", () =>
            {
                var item = Node("EventSlideItem", null, typeof(UIItemEventSlide));
                var slide = item.GetComponent<UIItemEventSlide>();
                Set(slide, "EventImage", Node("EventImage", item, typeof(Image), typeof(LoadOnlineImageToCanvas)).GetComponent<LoadOnlineImageToCanvas>());
                foreach (var text in new[] { "EventName", "PlayerCount", "TimeRemain" })
                    Set(slide, text, Node(text, item, typeof(Text)).GetComponent<Text>());
                Set(slide, "btnRegister", Label(Node("btnRegister", item, typeof(Button)), "参加する").GetComponent<Button>());
                return item;
            });
            return Resources.Load<GameObject>("UI/EventSlideItem");
        }

        /// <summary>A blank sprite asset, as the engine stand-in makes placeholders.</summary>
        static Sprite BlankSprite(string name)
        {
            var sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
