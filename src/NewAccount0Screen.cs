using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Email entry step; the checks are separate so the caller can report each failure on its own.
/// </summary>
public class NewAccount0Screen : MonoBehaviour
{
    [SerializeField] private InputField inputEmail;
    [SerializeField] private InputField inputConfirmEmail;
    
    public string GetNewEmail()
    {
        return inputEmail.text;
    }

    public bool CheckInput()
    {
        // Ordinal, case-sensitive comparison, so addresses differing only in case count as a
        // mismatch.
        if (string.Compare(inputEmail.text, inputConfirmEmail.text) != 0)
        {
            return false;
        }
        return true;
    }

    public bool CheckField()
    {
        if (inputEmail.text == "" || inputConfirmEmail.text == "")
            return false;
        return true;
    }
    /// <summary>
    /// Only lowercase letters are allowed, so an address with capitals fails the format check.
    /// </summary>
    Regex mailFormat = new Regex(@"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$");


    public bool CheckMailFormat()
    {
        return mailFormat.IsMatch(inputEmail.text);
    }
}
