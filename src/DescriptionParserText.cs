/*
 * Copies the text of a legacy UI Text into a TextMeshPro label whenever that text changes. While
 * copying, it turns literal backslash-n pairs into real line breaks and wraps each http or https
 * URL in underlined link markup. A click on the label that lands on such a link opens its URL.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DescriptionParserText : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TextMeshProUGUI tmpText;
    [SerializeField] private Text uguiText;

    /// <summary>
    /// Holds the last source text that was copied, so the label is rebuilt only when the source
    /// text differs.
    /// </summary>
    string strUGUIText = string.Empty;

    public void OnPointerClick(PointerEventData eventData)
    {
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(tmpText, eventData.position, null);
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = tmpText.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }

    void Update()
    {
        if (!strUGUIText.Equals(uguiText.text))
        {
            strUGUIText = uguiText.text;
            tmpText.text = strUGUIText.Replace("\\n", "\n");
            tmpText.text = DetectLinks(tmpText.text);
        }
    }

    private string DetectLinks(string input)
    {
        // A URL runs until the next whitespace character, so any punctuation that directly follows
        // it becomes part of the link.
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(https?://\S+)");
        return regex.Replace(input, match =>
        {
            string url = match.Value;
            return "<link=\"" + url + "\"><u>" + url + "</u></link>";
        });
    }
}
