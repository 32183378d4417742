/*
 * In Awake, sets the CanvasScaler's width-or-height match by comparing the screen's aspect ratio
 * with the reference resolution's.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScalerMatchModeSelector : MonoBehaviour
{
    [SerializeField] CanvasScaler scaler;

    void Awake()
    {
        UpdateMathWidthOrHeight();
    }

    void UpdateMathWidthOrHeight() {
        float referenceResolutionAspect = scaler.referenceResolution.x / scaler.referenceResolution.y;
        float screenResolutionAspect = (float)Screen.width / Screen.height;

        // A screen narrower than the reference matches width (0), otherwise height (1). For
        // example, a 1080x1920 reference (0.5625) on a 1080x2400 screen (0.45) matches width.
        if (referenceResolutionAspect > screenResolutionAspect) {
            scaler.matchWidthOrHeight = 0;
        } else {
            scaler.matchWidthOrHeight = 1;
        }
    }
}
