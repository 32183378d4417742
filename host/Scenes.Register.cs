using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Register (new account): RegisterScreen, shown on this player (forMobile), with its nine steps, of which
        /// the first is shown; the rider model's place, which the free avatar and bike steps dress; next, back,
        /// default and register buttons.</summary>
        static void RegisterScene()
        {
            var canvas = UIScene();

            var root = Node("Register", canvas, typeof(RegisterScreen));
            var register = root.GetComponent<RegisterScreen>();
            Set(register, "forMobile", true);
            var model = Node("parentModel", root).transform;
            Set(register, "parentModel", model);

            var steps = new List<GameObject>
            {
                Node("newAccount0", root, typeof(NewAccount0Screen)),
                Node("newAccount0_1", root, typeof(NewAccount0_1Screen)),
                Node("newAccount1", root, typeof(NewAccount1Screen)),
                Node("newAccount2_0", root, typeof(NewAccount2_0Screen)),
                Node("newAccount2", root, typeof(NewAccount2Screen)),
                Node("newAccount2_1", root, typeof(NewAccount2_1Screen)),
                Node("newAccount3", root, typeof(NewAccount3Screen), typeof(ImagePicker)),
                Node("newAccount4_avatar", root, typeof(NewAccount4Screen)),
                Node("newAccount4_bike", root, typeof(NewAccount4Screen)),
            };

            // Each field and its confirmation their own inputs (the fill points the fields of a type held once at one).
            foreach (var (step, field) in new[] { (0, "inputEmail"), (0, "inputConfirmEmail"), (2, "inputPassword"), (2, "inputConfirmPassword") })
                Set(steps[step].GetComponent<MonoBehaviour>(), field, Node(field, steps[step], typeof(InputField)).GetComponent<InputField>());
            // Controls whose own graphic the steps colour or swap (targetGraphic, an abstract field).
            var gender = steps[3].GetComponent<NewAccount2_0Screen>();
            Set(gender, "male", Label(Node("male", steps[3], typeof(Image), typeof(Button)), "男性").GetComponent<Button>());
            Set(gender, "female", Label(Node("female", steps[3], typeof(Image), typeof(Button)), "女性").GetComponent<Button>());
            foreach (var date in new[] { "dpYear", "dpMonth", "dpDay" })
                Set(steps[4].GetComponent<NewAccount2Screen>(), date, Node(date, steps[4], typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>());

            var icons = Scroll<UIScrollGrid>("scrollIcon", steps[6], IconRowPrefab());
            Set(steps[6].GetComponent<NewAccount3Screen>(), "scrollIcon", icons);

            foreach (var (step, row) in new[] { (steps[7], typeof(ShirtItemStore)), (steps[8], typeof(BicycleItemStore)) })
            {
                var free = step.GetComponent<NewAccount4Screen>();
                free.isChangeAvatar = row == typeof(ShirtItemStore);
                Set(free, "parentModel", model);
                var list = Scroll<UIScrollBase>("list", step, StoreRowPrefab(row));
                Set(free, "m_storeScroll", list);
            }
            // The hue bar's background strip, which the bike step draws.
            var hue = Node("slider_color", steps[8], typeof(Slider));
            Node("Background", hue, typeof(Image));
            Set(steps[8].GetComponent<NewAccount4Screen>(), "slider_color", hue.GetComponent<Slider>());

            for (var i = 1; i < steps.Count; i++) steps[i].SetActive(false);
            Set(register, "listScreenNewAccount", steps);

            foreach (var (button, text) in new[] { ("btnBack", "戻る"), ("btnNext", "次へ"), ("btnDefault", "デフォルト"), ("btnRegister", "登録") })
            {
                var node = Label(Node(button, root, typeof(Button)), text);
                node.SetActive(button == "btnBack" || button == "btnNext");
                Set(register, button, node.GetComponent<Button>());
            }
        }
    }
}
