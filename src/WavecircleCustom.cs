/*
 * Moves a wave transform along the line from s to e in proportion to a value between minValue and
 * maxValue. It also shows the value, rounded and followed by backText. While isTest is true,
 * Update drives it with a counter that steps up by 1 whenever more than timeMax seconds have
 * passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class WavecircleCustom : MonoBehaviour
{
    #region public

    public float minValue;
    public float maxValue = 100;
    public string backText = "";

    #endregion

    #region serialize parameter

    [Header("Use for test")]
    public bool isTest = true;

    public float timeMax = 0.1f;    

    public Transform wave;
    public Transform s;
    public Transform e;
    public Text theText;

    #endregion

    #region private

    private float time;
    private float no1;

    #endregion

    #region debug method

    private void Start()
    {
        
    }

    private void Update()
    {
        if (isTest) {
            time += Time.deltaTime;
            if (time > timeMax) {
                no1++;
                time = 0;
                // The counter reaches 101 and is reset in the same step, so UpdateData sees values
                // from 0 to 100.
                if (no1 > 100) no1 = 0;
            }
            UpdateData(no1);
        }
    }

    public void SetData(float minValue, float maxValue)
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
    }

    public void UpdateData(float f) {
        // Example: min 0, max 100 and f 25 give 0.25, a quarter of the way from s to e; f at or
        // below min gives 0, and f above max is not clamped.
        var angle = f > minValue 
            ? (f - minValue) / (maxValue - minValue)
            : 0;
        wave.position = s.position + (e.position - s.position) * angle;
        theText.text = Mathf.RoundToInt(f) + backText;
    }

    #endregion
}
