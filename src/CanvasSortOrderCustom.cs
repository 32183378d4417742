/*
 * Each time the object is enabled, copies the serialized sort order onto its Canvas, if it has
 * one.
 */
using UnityEngine;

public class CanvasSortOrderCustom : MonoBehaviour
{
    [SerializeField] private int _canvasSortOrder = 0;

    void OnEnable()
    {
        Canvas _canvas = gameObject.GetComponent<Canvas>();
        if(_canvas != null)
        {
            _canvas.sortingOrder = _canvasSortOrder;
        }
    }
}
