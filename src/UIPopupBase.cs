/*
 * Base for popups with a Yes button that destroys the popup, then runs its callback. A shared list
 * of active popups is rebuilt each frame so Enter presses Yes only on the last-added one. When the
 * final popup is destroyed, UIPopupManager._isShowPopup is cleared.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupBase : MonoBehaviour
{
    // =============== Event =================
    public Action OnClickYesCB;

    /// <summary>
    /// Shared by every popup; each Update prunes it and re-adds itself, so newer popups land at the
    /// end.
    /// </summary>
    private static readonly List<UIPopupBase> _openPopups = new List<UIPopupBase>();

    // =================UI element =============
    [SerializeField] protected Button buttonYes;
    [SerializeField] protected Text message;
    [SerializeField] protected Text title;

    public Text Message
    {
        get => message;
        set => message = value;
    }

    protected virtual void Start()
    {
        if (buttonYes)
        {
            buttonYes.onClick.AddListener(OnClickButtonYes);
        }
    }

    void Update()
    {
        // Drops destroyed or inactive popups before checking which one is last.
        _openPopups.RemoveAll(p => p == null || !p.isActiveAndEnabled);
        if (!_openPopups.Contains(this)) _openPopups.Add(this);
        // Catch Enter; only the most recently shown popup reacts
        if (UIPopupManager._isShowPopup && Input.GetKeyDown(KeyCode.Return) && _openPopups[_openPopups.Count - 1] == this)
        {
            OnClickButtonYes();
        }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so the callback still runs while the popup
    /// exists.
    /// </summary>
    protected virtual void OnClickButtonYes()
    {
        DestroyMe();
        OnClickYesCB?.Invoke();
    }

    protected virtual void DestroyMe()
    {
        Destroy(this.gameObject);
    }

    public virtual void SetMessage(string messageText)
    {
        message.text = messageText;
    }

    public virtual void SetTextButtonYes(string text)
    {
        // Prefers a TextMeshPro label and falls back to a legacy Text.
        var tmp = buttonYes.GetComponentInChildren<TextMeshProUGUI>();
        if (tmp)
        {
            tmp.text = text;
        }
        else
        {
            var t = buttonYes.GetComponentInChildren<Text>();
            if (t)
            {
                t.text = text;
            }
        }
    }

    /// <summary>
    /// Returns the popup so setters can be chained.
    /// </summary>
    public virtual UIPopupBase SetTitle(string text)
    {
        if (title)
        {
            title.text = text;
        }
        return this;
    }

    public virtual void HideShowButtonYes(bool isShow)
    {
        buttonYes.gameObject.SetActive(isShow);
    }

    public void SetTitleAlignment(TextAnchor anchor)
    {
        title.alignment = anchor;
    }

    public void SetMessageAlignment(TextAnchor anchor)
    {
        message.alignment = anchor;
    }

    public void SetMessageFontSize(int fontSize)
    {
        message.fontSize = fontSize;
    }

    // The message's font size.
    public void SetFont(int fontSize)
    {
        SetMessageFontSize(fontSize);
    }

    private void OnDestroy()
    {
        // Clears the global flag only when no other popup remains.
        _openPopups.Remove(this);
        // FindObjectsOfType skips inactive objects, so hidden popups don't keep the flag set.
        if (!Array.Exists(FindObjectsOfType<UIPopupBase>(), p => p != this))
            UIPopupManager._isShowPopup = false;
    }
}
