using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The frame colour bar of the garage: a hue slider over a colour gradient. Moving it sets the
/// garage's chosen bike colour; setDefault puts it back to "no colour chosen" (-1).
/// </summary>
public class ColorFade : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private GarageScreen garageScreen;

    private bool isResetting;

    private void Awake()
    {
        slider.onValueChanged.AddListener(OnValueChanged);
    }

    public void setDefault()
    {
        isResetting = true;
        slider.value = slider.minValue;
        isResetting = false;
        garageScreen.currentBikeColor = -1f;
    }

    private void OnValueChanged(float value)
    {
        if (!isResetting)
            garageScreen.currentBikeColor = value;
    }
}
