/*
 * Turns dragging on for both MapControl and MapBoxPan while the pointer is over this UI element,
 * and off when it leaves. Nothing changes unless both references are assigned.
 */
using Mapbox.Unity.Map;
using UnityEngine;
using UnityEngine.EventSystems;

public class MapboxRawImageTouchForwarder : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private MapBoxPan mapboxPan = default;
    [SerializeField] MapControl mapControl;
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (mapboxPan != null && mapControl != null)
        {
            mapControl.CanDrag = true;
            mapboxPan.CanDrag = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (mapboxPan != null && mapControl != null)
        {
            mapControl.CanDrag = false;
            mapboxPan.CanDrag = false;
        }
    }
}
