using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Estimates the energy a rider spends from the speed: the power needed against rolling resistance
/// and air drag (rider and bike weight, road surface, riding position by activity), summed over the
/// ride time. One kJ of work counts as one kcal burned (about 24% efficiency).
/// </summary>
public class EnergyConvertHandler
{
    public enum ActivityType
    {
        General,
        FreeRide,
        Race,
    }

    public enum GeometryType
    {
        PavedRoad,
    }

    private const float GRAVITY = 9.81f;
    private const float AIR_DENSITY = 1.226f;
    private const float BIKE_WEIGHT = 9f;
    private const float DEFAULT_RIDER_WEIGHT = 65f;
    private const float DRIVETRAIN_EFFICIENCY = 0.97f;

    private readonly float m_totalWeight;
    private readonly float m_dragArea;
    private readonly float m_rollingResistance;
    private int m_lastTime = -1;

    public ReactiveProperty<float> KcalProperty { get; } = new ReactiveProperty<float>(0);

    public EnergyConvertHandler(float weight, ActivityType activity, GeometryType geometry)
    {
        m_totalWeight = (weight > 0 ? weight : DEFAULT_RIDER_WEIGHT) + BIKE_WEIGHT;
        // Upright on the hoods for general riding, lower in a race.
        switch (activity)
        {
            case ActivityType.Race: m_dragArea = 0.32f; break;
            case ActivityType.FreeRide: m_dragArea = 0.4f; break;
            default: m_dragArea = 0.45f; break;
        }
        switch (geometry)
        {
            default: m_rollingResistance = 0.004f; break;
        }
    }

    /// <summary>
    /// Power in watts needed to hold speed (km/h) on the flat.
    /// </summary>
    private float GetPower(float speed)
    {
        float v = Mathf.Max(0, speed) / 3.6f;
        float rolling = m_rollingResistance * m_totalWeight * GRAVITY * v;
        float drag = 0.5f * AIR_DENSITY * m_dragArea * v * v * v;
        return (rolling + drag) / DRIVETRAIN_EFFICIENCY;
    }

    /// <summary>
    /// time is the ride clock in seconds; energy is added only when it moves on. Without pedalling
    /// (cadence 0) the rider is coasting and burns nothing, except in demo mode, which has no cadence.
    /// </summary>
    public void Update(int time, float speed, float cadence, bool isDemo)
    {
        if (m_lastTime < 0 || time < m_lastTime)
        {
            m_lastTime = time;
            return;
        }
        int seconds = time - m_lastTime;
        if (seconds == 0) return;
        m_lastTime = time;
        if (cadence <= 0 && !isDemo) return;
        KcalProperty.Value += GetPower(speed) * seconds / 1000f;
    }
}

public static class EnergyConvertHandlerExtensions
{
    public static IDisposable Subscribe<T>(this IReadOnlyReactiveProperty<T> property, Action<T> onNext, bool skipCurrent)
    {
        return skipCurrent ? property.Skip(1).Subscribe(onNext) : property.Subscribe(onNext);
    }
}
