using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The ranking (RankingScreen: the rider's own row, the list with its row prefab, and the rider card,
        /// PlayerInforSR, that a row opens in place of the list), opened from the menu; the calendar of the event
        /// screen (Calendar, CalendarPanel: six weeks of seven day cells, the marker prefab of event days, and the
        /// day's detail, DetailCalendarController), opened by its button once the screen has read the events; the
        /// check-data screen's ride data (DetailDataController) that the day's detail opens.</summary>
        static void HomeRanking(GameObject canvas)
        {
            // The ranking screen, closed until the menu's entry opens it; its close button closes it.
            var screen = Node("rankingScreen", canvas, typeof(RankingScreen));
            var ranking = screen.GetComponent<RankingScreen>();
            var main = Node("mainPanel", screen);
            Set(ranking, "mainPanel", main);
            Set(ranking, "_myRankInfo", RankingRow(Node("myRankInfo", main, typeof(RankingItem))));
            var list = Scroll<UIScrollBase>("list", main, RankingRowPrefab());
            Set(ranking, "_scroll", list);
            var card = Node("playerInfo", screen, typeof(PlayerInforSR));
            Set(card.GetComponent<PlayerInforSR>(), "btnBack", Label(Node("btnBack", card, typeof(Button)), "戻る").GetComponent<Button>());
            card.SetActive(false);
            Set(ranking, "_playerInfo", card.GetComponent<PlayerInforSR>());
            var loading = Node("loading", screen);
            loading.SetActive(false);
            Set(ranking, "loading", loading);
            var close = Label(Node("btnClose", screen, typeof(Button)), "閉じる");
            EngineHost.AddPersistentListener(close.GetComponent<Button>().onClick, screen, nameof(GameObject.SetActive), false);
            screen.SetActive(false);

            var menu = canvas.transform.Find("Menu/menu").gameObject;
            var entry = Label(Node("btnRanking", menu, typeof(Button)), "ランキング");
            EngineHost.AddPersistentListener(entry.GetComponent<Button>().onClick, menu, nameof(GameObject.SetActive), false);
            EngineHost.AddPersistentListener(entry.GetComponent<Button>().onClick, screen, nameof(GameObject.SetActive), true);

            // The calendar of the event screen, closed until its button opens it.
            var events = canvas.transform.Find("eventScreen").gameObject;
            var open = Label(Node("btnCalendar", events, typeof(Button)), "カレンダー");
            var panel = Node("calendarPanel", events, typeof(Calendar), typeof(CalendarPanel));
            var calendar = panel.GetComponent<Calendar>();
            EngineHost.AddPersistentListener(open.GetComponent<Button>().onClick, panel, nameof(GameObject.SetActive), true);
            calendar.MonthAndYear = Node("MonthAndYear", panel, typeof(Text)).GetComponent<Text>();
            foreach (var (name, direction) in new[] { ("btnPrevMonth", -1), ("btnNextMonth", 1) })
                EngineHost.AddPersistentListener(Label(Node(name, panel, typeof(Button)), name).GetComponent<Button>().onClick,
                    calendar, nameof(Calendar.SwitchMonth), direction);
            // Each day cell holds its content (image, button, day number) as child 0; an event day gets the marker as child 1.
            var weeks = Node("weeks", panel);
            calendar.weeks = new Transform[6];
            for (var week = 0; week < 6; week++)
            {
                calendar.weeks[week] = Node("week" + week, weeks).transform;
                for (var day = 0; day < 7; day++)
                {
                    var cell = Node("day" + day, calendar.weeks[week].gameObject);
                    var content = Node("content", cell, typeof(Image), typeof(Button));
                    // The button's target graphic, as the editor sets it: the calendar colours the days before the cells wake.
                    content.GetComponent<Button>().image = content.GetComponent<Image>();
                    Node("Text", content, typeof(Text));
                }
            }
            EngineHost.RegisterPrefab("UI/EventMaker", () => Node("eventMaker", null, typeof(Image)));
            Set(calendar, "eventMaker", Resources.Load<GameObject>("UI/EventMaker"));
            var detail = Node("detailCalendar", panel, typeof(Animator), typeof(DetailCalendarController));
            var controller = detail.GetComponent<DetailCalendarController>();
            foreach (var text in new[] { "txtDate", "txtContent", "txtNoContent" })
                Set(controller, text, Node(text, detail, typeof(Text)).GetComponent<Text>());
            Set(controller, "btnDataDetail", Label(Node("btnDataDetail", detail, typeof(Button)), "詳細").GetComponent<Button>());
            var back = Label(Node("btnCloseCalendar", panel, typeof(Button)), "閉じる");
            EngineHost.AddPersistentListener(back.GetComponent<Button>().onClick, panel, nameof(GameObject.SetActive), false);
            var calendarLoading = Node("loadingPanel", panel);
            Set(calendar, "loadingPanel", calendarLoading);
            panel.SetActive(false);

            // The check-data screen shows the ride data of the day the calendar's detail opens it for.
            var checkData = canvas.transform.Find("checkDataScreen").gameObject;
            if (checkData.GetComponent<DetailDataController>() == null)
                checkData.AddComponent<DetailDataController>();
        }

        /// <summary>The ranking row prefab (RankingItem): the whole row is its button.</summary>
        static UIScrollItemBase RankingRowPrefab()
        {
            EngineHost.RegisterPrefab("UI/RankingItem", () => RankingRow(Node("RankingItem", null, typeof(RankingItem))).gameObject);
            return Resources.Load<GameObject>("UI/RankingItem").GetComponent<RankingItem>();
        }

        /// <summary>A ranking row's texts, images and row button.</summary>
        static RankingItem RankingRow(GameObject row)
        {
            var item = row.GetComponent<RankingItem>();
            Set(item, "imgBackground", row.AddComponent<Image>());
            Set(item, "btnClick", row.AddComponent<Button>());
            foreach (var text in new[] { "txtRank", "txtName", "txtScore" })
                Set(item, text, Node(text, row, typeof(Text)).GetComponent<Text>());
            foreach (var image in new[] { "imgAvatar", "rankImage", "rankIndexImage" })
                Set(item, image, Node(image, row, typeof(Image)).GetComponent<Image>());
            return item;
        }
    }
}
