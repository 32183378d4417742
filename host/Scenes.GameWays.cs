using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>GameScene's parts for an event or race (modes 2 and 3): the map, riders' list and meter holders that
        /// a rider's event layout moves, the intro canvas (IntroCavasManager) whose panels slide in at the start (the item
        /// choice that closes then is the items' part, Scenes.GameItems.cs); and the minimap (an Online Maps
        /// view) that a spectator's view centres on the course's start.</summary>
        static void GameWays(GameObject canvas, GameController game)
        {
            foreach (var holder in new[] { "MapHolder", "PlayerListHolder", "Meter" })
                Set(game, holder, Node(holder, canvas));
            Set(game, "InfoCanvas", Node("InfoCanvas", canvas, typeof(Canvas), typeof(IntroCavasManager)));
            var minimap = Node("Minimap", canvas, typeof(OnlineMaps), typeof(OnlineMapsTileSetControl), typeof(OnlineMapsCameraOrbit));
            Set(game, "Minimap", minimap);
            // A VR spectator's (mode 5) 360° viewpoints on the minimap: a pin per course point with a 360 image, whose
            // button shows that image (View360 on the riders' view, Scenes.Game.cs); the route's own markers.
            var points = Node("observationPoints", minimap, typeof(BaseMapComponent), typeof(MiniMapObservationPoints)).GetComponent<MiniMapObservationPoints>();
            points.prefab = Asset("Prefabs/ObservationPoint", typeof(RectTransform), typeof(Button));
            points.GetComponent<BaseMapComponent>().prefab = Asset("Prefabs/MapMarker", typeof(RectTransform));
        }

        /// <summary>LiveStreamScene's way into the ride (the VR join): the riders' keeper that its JoinGame hands the
        /// rider's choices to, as HomeScene holds it (Scenes.HomeEventMaps.cs) for a rider who came through Watch.</summary>
        static void LiveStreamWays()
        {
            var riders = Node("PlayerManager", null, typeof(PlayerManager));
            Set(riders.GetComponent<PlayerManager>(), "playerPrefab", RiderPrefab().GetComponent<PlayerController>());
        }
    }
}
