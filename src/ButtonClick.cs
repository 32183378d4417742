/*
 * Tracks whether a pointer is held down on this object and plays the tap sound on press when the
 * Button here is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler
{
    public bool buttonPressed;
    public void OnPointerDown(PointerEventData eventData)
    {
        buttonPressed = true;
        if (this.GetComponent<Button>().interactable)
        {
            // A missing SoundManager instance just skips the sound.
            SoundManager.Instance?.Play(SeClipPath.SE_TAP);
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {

    }
    public void OnPointerUp(PointerEventData eventData)
    {
        buttonPressed = false;
    }
}
