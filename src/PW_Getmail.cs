using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class PW_Getmail : MonoBehaviour
{
    [SerializeField] private InputField inputMail;

    /// <summary>
    /// The character classes are lowercase only, but the IgnoreCase option is set, so an address
    /// containing capitals still matches.
    /// </summary>
    private Regex mailFormat = new Regex(@"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$", RegexOptions.IgnoreCase);


    public string GetMail()
    {
        return inputMail.text;
    }

    /// <summary>
    /// Only null or empty counts as unfilled. Whitespace-only text passes.
    /// </summary>
    public bool CheckField()
    {
        if (string.IsNullOrEmpty(inputMail.text))
        {
            return false;
        }

        return true;
    }

    public bool CheckMailFormat()
    {
        return mailFormat.IsMatch(inputMail.text);
    }
}
