using UnityEngine;
using UnityEngine.UI;

public class UIItemListCourse : UIScrollItemBase
{
    [SerializeField] private Text             text;
    [SerializeField] private Text             tagTime;
    [SerializeField] private Sprite imageNormal;
    [SerializeField] private GameObject highlighter;
    public Text Time;
    public Text startTime;
    public string CourseName => text?.text ?? string.Empty;

    public void SetText(string textStr)
    {
        text.text = textStr;
    }

    public void SetHighlighter(bool isRegisted)
    {
        if (isRegisted)
        {
            highlighter.SetActive(true);
        }
        else
        {
            highlighter.SetActive(false);
        }
    }

    public void HideTag()
    {
        this.tagTime.transform.parent.gameObject.SetActive(false);
    }

    public void SetTag(string textStr)
    {
        tagTime.text = textStr;
    }

    public void SetTime(string textStr)
    {
        startTime.text = textStr;
    }

    public override void UnSelect()
    {
        btnClick.image.sprite = imageNormal;
    }

    public override void Select()
    {
        btnClick.image.sprite = btnClick.spriteState.highlightedSprite;
    }
}
