using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>GameScene's parts for an event or race (modes 2 and 3): the map, riders' list and meter holders that
        /// a rider's event layout moves, the intro canvas (IntroCavasManager) whose panels slide in at the start, and the
        /// item choice that closes then, with its skill controller's three item slots; and the minimap (an Online Maps
        /// view) that a spectator's view centres on the course's start.</summary>
        static void GameWays(GameObject canvas, GameController game)
        {
            foreach (var holder in new[] { "MapHolder", "PlayerListHolder", "Meter" })
                Set(game, holder, Node(holder, canvas));
            Set(game, "InfoCanvas", Node("InfoCanvas", canvas, typeof(Canvas), typeof(IntroCavasManager)));
            var choose = Node("chooseItemScreen", canvas, typeof(ChooseItemScreen));
            var skills = Node("itemSkillController", canvas, typeof(ItemSkillController));
            Set(skills.GetComponent<ItemSkillController>(), "uIItemSkills", new[] { 1, 2, 3 }
                .Select(i => Node("itemSkill" + i, skills, typeof(UIItemSkill)).GetComponent<UIItemSkill>()).ToArray());
            Set(choose.GetComponent<ChooseItemScreen>(), "itemSkillController", skills.GetComponent<ItemSkillController>());
            Set(game, "chooseItemScreen", choose.GetComponent<ChooseItemScreen>());
            Set(game, "Minimap", Node("Minimap", canvas, typeof(OnlineMaps)));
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
