/*
 * Reads the year, month, day and time pickers into a UTC timestamp string, and sets them from a
 * DateTime, with the time picker holding minutes since midnight.
 */
using System;
using UnityEngine;

public class ShareRideDateManager : MonoBehaviour
{
    [SerializeField] DatePicker Year;
    [SerializeField] DatePicker Month;
    [SerializeField] DatePicker Day;
    [SerializeField] DatePicker Time;
    
    public string GetDate()
    {
        // Time here is the picker field, not Unity's Time class. For example, 570 gives hour 9,
        // minute 30.
        var hour = Time.CurrentValue/60;
        var min = Time.CurrentValue % 60;

        var datetime = new DateTime(Year.CurrentValue, Month.CurrentValue, Day.CurrentValue, hour, min, 0);
        datetime = datetime.ToUniversalTime();
        return datetime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
    }

    public void SetStartDate(DateTime setDate)
    {
        Year.UpdateValue(setDate.Year);
        Month.UpdateValue(setDate.Month);
        Day.UpdateValue(setDate.Day);
        int min = setDate.Hour * 60 + setDate.Minute;
        Time.UpdateValue(min);
    }
}
