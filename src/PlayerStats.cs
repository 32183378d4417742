using System;

/// <summary>
/// The riding values of the rider on screen: the stats panels and graphs read them, and the
/// On*Change actions carry the selected rider's values to them.
/// </summary>
public class PlayerStats
{
    public Action<float> OnSpeedChange;
    public Action<float> OnCadenceChange;
    public Action<float> OnHeartRateChange;
    public Action<int> OnCaloChange;

    public float Speed { get; set; }
    public int Watt { get; set; }
    public float Cadence { get; set; }
    public float power;
    public float heartRate;

    public float HeartRate
    {
        get => heartRate;
        set => heartRate = value;
    }

    /// <summary>
    /// Power-to-weight ratio in W/kg; 0 when the weight is unknown.
    /// </summary>
    public float GetPWR(float weight)
    {
        return weight > 0 ? power / weight : 0;
    }
}
