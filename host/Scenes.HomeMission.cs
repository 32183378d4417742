using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The mission screen (MissionScreen): its list of the rider's missions, whose rows (UIScrollItemMission)
        /// each have a claim button, the claim-all button, the point and count texts; and home's daily mission widget
        /// (DailyMissionProgressionController) with its distance, time and calorie buttons.</summary>
        static void HomeMission(GameObject canvas)
        {
            var screen = canvas.transform.Find("missionScreen").gameObject;
            var missions = screen.GetComponent<MissionScreen>();
            var list = Scroll<UIScrollBase>("scrollDaily", screen, MissionRowPrefab());
            Set(missions, "scrollDaily", list);
            Set(missions, "btnClaimAllReward", Label(Node("btnClaimAllReward", screen, typeof(Button)), "一括受け取り").GetComponent<Button>());

            var home = canvas.transform.Find("homeScreen").gameObject;
            var widget = Node("dailyMission", home, typeof(DailyMissionProgressionController)).GetComponent<DailyMissionProgressionController>();
            foreach (var (button, text) in new[] { ("btnDistance", "距離"), ("btnTime", "時間"), ("btnKcal", "カロリー") })
                Set(widget, button, Label(Node(button, widget.gameObject, typeof(Button)), text).GetComponent<Button>());
        }

        /// <summary>A mission row: the mission's text, its progress bar, its reward and the claim button with its text.</summary>
        static UIScrollItemBase MissionRowPrefab()
        {
            EngineHost.RegisterPrefab("UI/UIScrollItemMission", () =>
            {
                var item = Node("UIScrollItemMission", null, typeof(UIScrollItemMission));
                var row = item.GetComponent<UIScrollItemMission>();
                Set(row, "nameMission", Node("nameMission", item, typeof(Text)).GetComponent<Text>());
                Set(row, "slide", Node("slide", item, typeof(Slider)).GetComponent<Slider>());
                Set(row, "point", Node("point", item, typeof(Text)).GetComponent<Text>());
                row.btnClaimPrize = Label(Node("btnClaimPrize", item, typeof(Button)), "受け取る").GetComponent<Button>();
                return item;
            });
            return Resources.Load<GameObject>("UI/UIScrollItemMission").GetComponent<UIScrollItemMission>();
        }
    }
}
