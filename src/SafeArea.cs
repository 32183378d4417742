/*
 * Fits a RectTransform to the device safe area by turning Screen.safeArea into anchors relative to
 * the parent canvas. It runs once in Awake, or on each enable when loadInGame is set.
 */
using UnityEngine;
public class SafeArea : MonoBehaviour
{	
    public Canvas canvas;    //Main canvas or parent of safe area panel
    RectTransform panelSafeArea;    //panel of background 
    Rect currentArea = new Rect();
    ScreenOrientation currentOrientation = ScreenOrientation.LandscapeLeft;

    [SerializeField] private bool loadInGame = false;
    void Awake() {		
        if (loadInGame == false) {
            ScaleSafeArea();
        }
    }

    private void OnEnable()
    {
        if (loadInGame == true) {
            ScaleSafeArea();
        }
    }

    void ScaleSafeArea () 
    {
        canvas = GetComponentInParent<Canvas> ();
        panelSafeArea = GetComponent<RectTransform>();
        
        Rect safeArea = Screen.safeArea;
        
        var anchorMin = safeArea.position;
        var anchorMax = safeArea.position + safeArea.size;
        anchorMin.x /= canvas.pixelRect.width;
        anchorMin.y /= canvas.pixelRect.height;
        // The right anchor mirrors the left inset: on a 1000-pixel canvas, a safe area starting at
        // x 50 gives anchors 0.05 and 0.95, whatever its right edge.
        anchorMax.x = 1f - anchorMin.x;
        anchorMax.y /= canvas.pixelRect.height;

        panelSafeArea.anchorMin = anchorMin;
        panelSafeArea.anchorMax = anchorMax;
    }
}
