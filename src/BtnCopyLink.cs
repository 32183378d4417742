/*
 * When the child button is clicked, copies the Text's content to the clipboard without its label,
 * meaning everything up to the first colon plus one more character.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnCopyLink : MonoBehaviour
{
    private Text parText;

    private Button btnCpLink;


    private void Awake()
    {
        parText = GetComponent<Text>();
        btnCpLink = GetComponentInChildren<Button>();
        if (btnCpLink)
        {
            btnCpLink.onClick.AddListener(CopyToClipBoard);
        }
    }


    private void CopyToClipBoard()
    {
        var str = parText.text;
        // n counts the characters to strip. For "URL: abc", three letters plus the colon and one
        // more give n = 5, leaving "abc". With no colon, n reaches the full length and an empty
        // string is copied.
        var n = 0;
        for (var i = 0; i < parText.text.Length; i++)
        {
            if (parText.text[i] != ':')
            {
                n++;
            }
            else
            {
                n = n + 2;
                break;
            }
        }

        if (n > 0)
        {
            str = parText.text.Remove(0, n);
        }

        UniClipboard.SetText(str);
    }
}
