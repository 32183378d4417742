/*
 * Holds the new-password form fields and answers checks on them. CheckField, CheckInput and
 * ValidatePassword each test one rule and change no state, and GetNewPassword returns the raw
 * typed text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class PW_GetPassword : MonoBehaviour
{
    [SerializeField] private InputField newPW;
    [SerializeField] private InputField confirmPW;
    [SerializeField] private Text RecoveryMail;

    /// <summary>
    /// Requires 8 to 16 characters with at least one lowercase letter, one uppercase letter and one
    /// digit, so "abcdefG1" passes and "abcdefgh" fails.
    /// </summary>
    private Regex passwordFormat = new Regex("^(?=.*[a-z])(?=.*[A-Z])(?=.*\\d).{8,16}$");

    public void SetMailValue(string value)
    {
        RecoveryMail.text = value;
    }

    public string GetNewPassword()
    {
        return newPW.text;
    }

    public bool CheckInput()
    {
        if (string.Compare(newPW.text, confirmPW.text) != 0)
        {
            return false;
        }

        return true;
    }

    public bool CheckField()
    {
        if (string.IsNullOrEmpty(newPW.text) || string.IsNullOrEmpty(confirmPW.text))
        {
            return false;
        }

        return true;
    }

    public bool ValidatePassword()
    {
        return passwordFormat.IsMatch(newPW.text);
    }
}
