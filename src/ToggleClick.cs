/*
 * Tracks whether the pointer is held on this UI control, and plays a click sound on press when the
 * control can be used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToggleClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler
{
    public bool buttonPressed;
    public bool isDropdown;
    public void OnPointerDown(PointerEventData eventData)
    {
        buttonPressed = true;
        // isDropdown picks whether the Toggle or the Dropdown on this GameObject decides
        // interactability; the chosen component must be present.
        if (!isDropdown)
        {
            if (GetComponent<Toggle>().interactable == true)
            {
                SoundManager.Instance?.Play();
            }
        }
        else
        {
            if (GetComponent<Dropdown>().interactable == true)
            {
                SoundManager.Instance?.Play();
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Cleared on release, so buttonPressed is true only between press and release.
        buttonPressed = false;
    }

}
