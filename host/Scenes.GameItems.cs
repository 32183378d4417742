using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>GameScene's race items: the item choice before the start (ChooseItemScreen: its three slots, the owned
        /// items' list and its close button; hidden until the game controller opens it), the ride's three item buttons
        /// (ItemSkillController's UIItemSkill, shown as items are loaded), the item effects (prefabs by the master skills'
        /// effect paths) and the post-process volume that a blocked view turns on.</summary>
        static void GameItems(GameObject canvas, GameController game)
        {
            var controller = Node("itemSkill", canvas, typeof(ItemSkillController)).GetComponent<ItemSkillController>();
            var buttons = new UIItemSkill[3];
            for (var i = 0; i < buttons.Length; i++)
            {
                buttons[i] = Node("itemSkill" + (i + 1), controller.gameObject, typeof(UIItemSkill)).GetComponent<UIItemSkill>();
                buttons[i].gameObject.SetActive(false);
            }
            Set(controller, "uIItemSkills", buttons);

            var screen = Node("chooseItemScreen", canvas, typeof(ChooseItemScreen));
            var choose = screen.GetComponent<ChooseItemScreen>();
            var slots = new UIChooseItemSlot[3];
            for (var i = 0; i < slots.Length; i++)
                slots[i] = Node("slot" + (i + 1), screen, typeof(UIChooseItemSlot)).GetComponent<UIChooseItemSlot>();
            Set(choose, "chooseItemSlot", slots);
            // A row's texts are three objects (the field rule would point them all at one Text).
            EngineHost.RegisterPrefab("Prefabs/ChooseSkillItem", () =>
            {
                var row = Node("ChooseSkillItem", null, typeof(UIChooseSkillItem));
                foreach (var field in new[] { "nameText", "descriptionText", "m_amount" })
                    Set(row.GetComponent<UIChooseSkillItem>(), field, Node(field, row, typeof(Text)).GetComponent<Text>());
                return row;
            });
            Set(choose, "itemScroll", Scroll<UIScrollBase>("itemScroll", screen, Resources.Load<GameObject>("Prefabs/ChooseSkillItem").GetComponent<UIChooseSkillItem>()));
            Set(choose, "itemSkillController", controller);
            EngineHost.AddPersistentListener(Label(Node("btnClose", screen, typeof(Button)), "決定").GetComponent<Button>().onClick, choose, nameof(ChooseItemScreen.OnClose));
            screen.SetActive(false);
            Set(game, "chooseItemScreen", choose);

            foreach (var effect in new[] { "Effects/Boost", "Effects/Shield", "Effects/SlowDown", "Effects/SlowDown1st", "Effects/BlockView" })
                Asset(effect, typeof(EffectBase));
            var volume = Node("PostProcessVolume", null, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>();
            volume.enabled = false;
            Set(game, "postProcessVolume", volume);
        }
    }
}
