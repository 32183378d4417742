/*
 * Persistent singleton that instantiates popup prefabs under its own transform from
 * Resources/Popup. It wires each popup's Yes callback and message, and sets the shared flag used
 * to refuse extra OK popups.
 */
using System;
using UnityEngine;

/// <summary>
/// Quản lý popup
/// </summary>
public class UIPopupManager : SingletonMonoBehaviour<UIPopupManager>
{
    // ============ Variables ================
    public static bool _isShowPopup;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Creates a popup even while another is showing.
    /// </summary>
    public static T CreatePopupByName<T>(string namePopup, string message, Action OnClickYesCB = null) where T : UIPopupBase
    {
        return UIPopupManager.Instance.ShowPopup<T>(namePopup, message, OnClickYesCB);
    }

    /// <summary>
    /// Returns null while a popup is showing, so callers must handle null.
    /// </summary>
    public static T CreatePopup<T>(string message, Action OnClickYesCB = null) where T : UIPopupBase
    {
        if (!_isShowPopup)
        {
            return CreatePopupByName<T>("PopupOnlyOK", message, OnClickYesCB);
        }

        return null;
    }

    public T ShowPopup<T>
        (string namePopup, string message, Action OnClickYesCB = null) where T : UIPopupBase
    {
        // The prefab path is "Popup/" plus the name, e.g. "Popup/PopupOnlyOK".
        var popup = (GameObject) Instantiate(
            Resources.Load("Popup/" + namePopup, typeof(GameObject)),
            transform);

        T popupComponent = popup.GetComponent<T>();

        popupComponent.OnClickYesCB = OnClickYesCB;

        _isShowPopup = true;
        popupComponent.HideShowButtonYes(true);

        popupComponent.SetMessage(message);

        return popupComponent;
    }
}
