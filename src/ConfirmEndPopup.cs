/*
 * Shows the underlay panel for as long as this popup is enabled, and does nothing when no panel is
 * assigned.
 */
using UnityEngine;

public class ConfirmEndPopup : MonoBehaviour
{
    [SerializeField] GameObject underlayPanel;

    private void OnEnable()
    {
        if (underlayPanel != null)
        {
            underlayPanel.SetActive(true);
        }
    }

    private void OnDisable()
    {
        if (underlayPanel != null)
        {
            underlayPanel.SetActive(false);
        }
    }
}
