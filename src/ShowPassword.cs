/*
 * Switches an InputField between masked and plain text. The toggle's listener calls Show, and
 * ChangeValueToggle sets the toggle, which runs that listener whenever the value actually changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowPassword : MonoBehaviour
{
    [SerializeField] private Toggle toggleShowPassword;
    [SerializeField] private InputField inputPassword;


    void Start()
    {
        if (toggleShowPassword != null)
        {
            toggleShowPassword.onValueChanged.AddListener(value =>
            {
                Show(value);
            });
        }
    }

    void Update()
    {

    }

    public void Show(bool value)
    {
        inputPassword.inputType = value ? InputField.InputType.Standard : InputField.InputType.Password;
        // Refreshes the displayed text so the new input type applies to what is already typed.
        inputPassword.ForceLabelUpdate();
    }

    public void ChangeValueToggle(bool value)
    {
        if (toggleShowPassword != null)
        {
            toggleShowPassword.isOn = value;
        }
    }
}
