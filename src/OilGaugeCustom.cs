/*
 * Drives a gauge made of an Image fill, a needle rotation and an optional label. UpdateData maps a
 * value between minValue and maxValue to a fill from 0.1 to 0.9 and a needle angle from 128 down
 * to -128 degrees. While isTest is on, Update overwrites both every frame with a looping sweep.
 */
using UnityEngine;
using UnityEngine.UI;

public class OilGaugeCustom : MonoBehaviour
{

    public Image image;
    public Text progress;
    public Transform oilOilGaugePivot;

    public float minValue;
    public float maxValue = 100f;
    public string backText = "";

    [Header("Use for test")]    
    public bool isTest = true;
    public float speed = 0.5f;
    public float timeMax = 1f;
    float time = 0f;


    void Update()
    {
        if (isTest)
        {
            time += Time.deltaTime * speed;
            image.fillAmount = time * 0.8f + 0.1f;
            oilOilGaugePivot.localEulerAngles = Vector3.forward * (128 - 256 * time);

            if (progress)
            {
                progress.text = ((int)(image.fillAmount * 100)).ToString() + backText;
            }
            if (time > timeMax)
            {
                time = 0;
            }
        }
    }

    public void SetData(float minValue, float maxValue)
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
    }

    public void UpdateData(float value)
    {
        // With min 0 and max 100, a value of 50 gives 0.5, so the fill is 0.5 and the angle 0;
        // anything at or below min gives fill 0.1 and angle 128.
        float fillAmount = value > minValue ? (value - minValue) / (maxValue - minValue) : 0;
        image.fillAmount = fillAmount * 0.8f + 0.1f;
        oilOilGaugePivot.localEulerAngles = Vector3.forward * (128 - 256 * fillAmount);

        if (progress)
        {
            progress.text = Mathf.RoundToInt(value).ToString() + backText;
        }
    }
}
