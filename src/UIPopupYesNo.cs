/*
 * Adds a No button and callback to the base popup. Open instantiates the "PopupYesNo" prefab
 * through CreatePopupByName, so it opens even while another popup is showing.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupYesNo : UIPopupBase
{
    // =============== Event =================
    public Action OnClickNoCB;

    // =================UI element =============
    [SerializeField] protected Button buttonNo;

    public static UIPopupYesNo Open(string message, Action OnClickYesCB = null, Action OnClickNoCB = null)
    {
        var popup = UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", message, OnClickYesCB);
        // Set after creation; the listener itself is added in Start, which Unity runs later.
        popup.OnClickNoCB = OnClickNoCB;
        return popup;
    }

    protected override void Start()
    {
        base.Start();
        if (buttonNo)
        {
            buttonNo.onClick.AddListener(OnClickButtonNo);
        }
    }

    /// <summary>
    /// Like Yes: the popup is destroyed at frame end and the callback runs first.
    /// </summary>
    protected virtual void OnClickButtonNo()
    {
        DestroyMe();
        OnClickNoCB?.Invoke();
    }

    public virtual void SetTextButtonNo(string text)
    {
        // Same fallback as the Yes label: TextMeshPro first, then legacy Text.
        var tmp = buttonNo.GetComponentInChildren<TextMeshProUGUI>();
        if (tmp)
        {
            tmp.text = text;
        }
        else
        {
            var t = buttonNo.GetComponentInChildren<Text>();
            if (t)
            {
                t.text = text;
            }
        }
    }

    public virtual void HideShowButtonNo(bool isShow)
    {
        buttonNo.gameObject.SetActive(isShow);
    }

    public void SetTitleColor(Color color)
    {
        title.color = color;
    }

    // Widens or narrows the message box; its height stays.
    public void SetTextBoxWidth(float width)
    {
        // Keeps the current height and replaces only the width.
        message.rectTransform.sizeDelta = new Vector2(width, message.rectTransform.sizeDelta.y);
    }

    public void SetColorButtonNo(Color color)
    {
        buttonNo.image.color = color;
    }
}
