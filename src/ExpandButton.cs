using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggles the live/archive video box between its own size and the full screen; ResetValue puts it
/// back to its own size.
/// </summary>
[RequireComponent(typeof(Button))]
public class ExpandButton : MonoBehaviour
{
    [SerializeField] private RectTransform target;

    private bool isExpanded;
    private Vector2 anchorMin;
    private Vector2 anchorMax;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(Toggle);
    }

    public void ResetValue()
    {
        if (!isExpanded)
            return;
        isExpanded = false;
        target.anchorMin = anchorMin;
        target.anchorMax = anchorMax;
    }

    private void Toggle()
    {
        if (isExpanded)
        {
            ResetValue();
            return;
        }
        isExpanded = true;
        anchorMin = target.anchorMin;
        anchorMax = target.anchorMax;
        target.anchorMin = Vector2.zero;
        target.anchorMax = Vector2.one;
    }
}
