using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>GameScene's HUD: the stats panel (StatsComponent: speed and cadence gauges, calorie wave, heart rate and
        /// the course's name; the gauges' test sweep off, as the inspector sets it), the speed, calorie and cadence graphs
        /// (each a line the width of 22 columns), the status board (two pop-up slots, each a faded group with its text, and
        /// the history list's rows made from its row prefab), and the riders' list's stats panel.</summary>
        static void GameHud(GameObject canvas, GameController game, NewStatsComponent newStats, ListPlayerPanel list)
        {
            var stats = Node("statsComponent", canvas, typeof(StatsComponent)).GetComponent<StatsComponent>();
            Set(stats, "nameCourse", Node("nameCourse", stats.gameObject, typeof(Text)).GetComponent<Text>());
            Set(stats, "speed", Gauge(stats.gameObject, "speed", "km/h"));
            Set(stats, "cadence", Gauge(stats.gameObject, "cadence", "rpm"));
            var calo = Node("calo", stats.gameObject, typeof(WavecircleCustom)).GetComponent<WavecircleCustom>();
            calo.isTest = false;
            calo.wave = Node("wave", calo.gameObject).transform;
            calo.s = Node("s", calo.gameObject).transform;
            calo.e = Node("e", calo.gameObject).transform;
            calo.theText = Node("theText", calo.gameObject, typeof(Text)).GetComponent<Text>();
            Set(stats, "calo", calo);
            Set(stats, "heart", Node("heart", stats.gameObject, typeof(Text)).GetComponent<Text>());

            foreach (var (field, type) in new[] { ("graphSpeed", typeof(GraphSpeedComponent)), ("graphCalo", typeof(GraphCaloComponent)), ("graphCadence", typeof(GraphCadenceComponent)) })
            {
                var graph = Node(field, canvas, type);
                var line = Node("line", graph, typeof(UILineRenderer));
                line.GetComponent<RectTransform>().sizeDelta = new Vector2(440, 100);
                Set(graph.GetComponent(type), "line", line.GetComponent<UILineRenderer>());
                Set(graph.GetComponent(type), "textBottom", Node("textBottom", graph, typeof(Text)).GetComponent<Text>());
                Set(graph.GetComponent(type), "textTop", Node("textTop", graph, typeof(Text)).GetComponent<Text>());
                Set(game, field, graph.GetComponent(type));
            }

            var board = Node("historyStatusBoard", canvas, typeof(CanvasGroup), typeof(HistoryStatusBoard)).GetComponent<HistoryStatusBoard>();
            Set(board, "_statusBoardCanvasGroup", board.GetComponent<CanvasGroup>());
            var slots = new System.Collections.Generic.List<GameObject>();
            for (var i = 1; i <= 2; i++)
            {
                var slot = Node("message" + i, board.gameObject, typeof(CanvasGroup));
                Node("text", slot, typeof(Text));
                slots.Add(slot);
            }
            Set(board, "_messageTextList", slots);
            Set(board, "_historyTransformContainer", Node("history", board.gameObject).transform);
            EngineHost.RegisterPrefab("Prefabs/HistoryMessageItem", () =>
            {
                var row = Node("HistoryMessageItem", null);
                Node("text", row, typeof(Text));
                return row;
            });
            Set(board, "_historyMessageItem", Resources.Load<GameObject>("Prefabs/HistoryMessageItem"));

            Set(list, "newStatsComponent", newStats);
        }

        /// <summary>A needle gauge: its fill image, its value text and the needle's pivot; the test sweep off.</summary>
        static OilGaugeCustom Gauge(GameObject parent, string name, string unit)
        {
            var gauge = Node(name, parent, typeof(OilGaugeCustom)).GetComponent<OilGaugeCustom>();
            gauge.isTest = false;
            gauge.backText = unit;
            gauge.image = Node("image", gauge.gameObject, typeof(Image)).GetComponent<Image>();
            gauge.progress = Node("progress", gauge.gameObject, typeof(Text)).GetComponent<Text>();
            gauge.oilOilGaugePivot = Node("pivot", gauge.gameObject).transform;
            return gauge;
        }

        /// <summary>A row of the riders' list: the rider's icon, name, rank, time and distance; the speed and power under
        /// the status block; the like button and its animation.</summary>
        static GameObject PlayerRow(GameObject row)
        {
            var item = row.GetComponent<PlayerItem>();
            item.btnSelect = row.GetComponent<Button>();
            Set(item, "icon", Node("icon", row, typeof(Image)).GetComponent<Image>());
            Set(item, "nickname", Node("nickname", row, typeof(Text)).GetComponent<Text>());
            Set(item, "txtRank", Node("txtRank", row, typeof(Text)).GetComponent<Text>());
            Set(item, "time", Node("time", row, typeof(Text)).GetComponent<Text>());
            Set(item, "distanceLocal", Node("distanceLocal", row, typeof(Text)).GetComponent<Text>());
            var status = Node("status", row);
            Set(item, "status", status);
            var speed = Node("speedGo", status);
            Set(item, "speedGo", speed);
            Set(item, "speed", Node("speed", speed, typeof(Text)).GetComponent<Text>());
            var power = Node("powerGo", status);
            Set(item, "powerGo", power);
            Set(item, "power", Node("power", power, typeof(Text)).GetComponent<Text>());
            item.btnLike = Node("btnLike", row, typeof(Image), typeof(Button)).GetComponent<Button>();
            Set(item, "LikeAnim", Node("likeAnim", row, typeof(Animator)).GetComponent<Animator>());
            return row;
        }
    }
}
