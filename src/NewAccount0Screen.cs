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
    /// The character classes are lowercase only, but the IgnoreCase option is set, so an address
    /// containing capitals still matches.
    /// </summary>
    Regex mailFormat = new Regex(@"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$", RegexOptions.IgnoreCase);


    public bool CheckMailFormat()
    {
        return mailFormat.IsMatch(inputEmail.text);
    }
}
