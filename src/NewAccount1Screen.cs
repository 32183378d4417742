/*
 * Holds a password and its confirmation and gives three separate checks: both fields are filled,
 * the two match, and the password fits the format rule.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class NewAccount1Screen : MonoBehaviour
{
    [SerializeField] private InputField inputPassword;
    [SerializeField] private InputField inputConfirmPassword;

    /// <summary>
    /// Needs 8 to 16 characters with at least one lowercase letter, one uppercase letter, one digit
    /// and one of #?!@$%^&amp;*-; e.g. "Abcdef1!" passes and "abcdef1!" fails.
    /// </summary>
    private Regex passwordFormat = new Regex(@"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*?[#?!@$%^&*-]).{8,16}$");


    public string GetNewPassword()
    {
        return inputPassword.text;
    }

    public bool CheckInput()
    {
        // password doesn't matching with confirm_password 
        if (string.Compare(inputPassword.text, inputConfirmPassword.text) != 0)
        {
            return false;
        }
        return true;
    }

    public bool CheckField()
    {
        if (inputPassword.text == "" || inputConfirmPassword.text == "")
            return false;
        return true;
    }

    public bool ValidatePassword()
    {
        return passwordFormat.IsMatch(inputPassword.text);
    }
}
