using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Two-object switch whose state is read from whether on is active.
/// </summary>
public class OnOffToggle : MonoBehaviour
{
    [SerializeField] GameObject on;
    [SerializeField] GameObject off;

    public UnityEvent isValueChange;

    public bool isOn => on.activeSelf;

    public void OnChange()
    {
        if (isOn)
        {
            off.gameObject.SetActive(true);
            on.gameObject.SetActive(false);
        }
        else
        {
            off.gameObject.SetActive(false);
            on.gameObject.SetActive(true);
        }
        // Fires after the swap, so listeners read the new isOn.
        isValueChange?.Invoke();
    }

    /// <summary>
    /// Back to off without raising isValueChange, as a screen does when it opens.
    /// </summary>
    public void SetDefault()
    {
        off.gameObject.SetActive(true);
        on.gameObject.SetActive(false);
    }
}
