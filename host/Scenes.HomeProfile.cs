using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The change-password screen (ChangePasswordScreen): the current, new and confirming password fields,
        /// back and change; and the profile screen (ProfileScreen): nickname, PR, the birth date, height and gender
        /// dropdowns, weight, and the preset icon grid (UIScrollGrid) whose rows (UIScrollItem) show each icon.</summary>
        static void HomeProfile(GameObject canvas)
        {
            PasswordScreen(canvas.transform.Find("changePasswordScreen").gameObject);

            var profileScreen = canvas.transform.Find("profileScreen").gameObject;
            var profile = profileScreen.GetComponent<ProfileScreen>();
            foreach (var input in new[] { "Nickname", "PR", "weight" })
                Set(profile, input, Node(input, profileScreen, typeof(InputField)).GetComponent<InputField>());
            foreach (var dropdown in new[] { "year", "month", "day", "height", "gender" })
                Set(profile, dropdown, Node(dropdown, profileScreen, typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>());
            // The gender options are the inspector's: their index is the profile's gender (1 male).
            profileScreen.transform.Find("gender").GetComponent<Dropdown>().AddOptions(new System.Collections.Generic.List<string> { "女性", "男性" });
            Set(profile, "applyChange", Label(Node("applyChange", profileScreen, typeof(Button)), "保存").GetComponent<Button>());
            var grid = Scroll<UIScrollGrid>("scrollIcon", profileScreen, IconRowPrefab());
            Set(profile, "scrollIcon", grid);
        }

        /// <summary>The change-password screen's fields and buttons (HomeScene's and LiveStreamScene's).</summary>
        static void PasswordScreen(GameObject passwordScreen)
        {
            var password = passwordScreen.GetComponent<ChangePasswordScreen>();
            foreach (var input in new[] { "inputCurrentPassword", "inputNewPassword", "inputConfirmPassword" })
                Set(password, input, Node(input, passwordScreen, typeof(InputField)).GetComponent<InputField>());
            foreach (var (button, text) in new[] { ("btnBack", "戻る"), ("btnChange", "変更") })
                Set(password, button, Label(Node(button, passwordScreen, typeof(Button)), text).GetComponent<Button>());
        }

        /// <summary>An icon row: its button, whose own image shows the selection, and the icon image.</summary>
        static UIScrollItemBase IconRowPrefab()
        {
            EngineHost.RegisterPrefab("UI/UIScrollItem", () =>
            {
                var item = Node("UIScrollItem", null, typeof(Image), typeof(Button), typeof(UIScrollItem));
                Set(item.GetComponent<UIScrollItem>(), "btnClick", item.GetComponent<Button>());
                Set(item.GetComponent<UIScrollItem>(), "icon", Node("icon", item, typeof(Image)).GetComponent<Image>());
                return item;
            });
            return Resources.Load<GameObject>("UI/UIScrollItem").GetComponent<UIScrollItem>();
        }
    }
}
