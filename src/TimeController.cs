/*
 * Saves the last quit time as a file-time long that JsonUtility can serialize. At Start it
 * compares that day with today, raising a new-day callback and OnInitDone. It relays
 * TimeLoopController's ticks and resume events. On each tick it also recomputes the seconds left
 * until midnight and flags a new day at the final second.
 */
using System;
using System.Text;
using UnityEngine;

[Serializable]
public struct JsonDateTime
{
    /// <summary>
    /// FILETIME ticks in UTC; 0 means no time was ever saved.
    /// </summary>
    public long value;

    public static implicit operator DateTime(JsonDateTime jdt)
    {
        return DateTime.FromFileTimeUtc(jdt.value);
    }

    public static implicit operator JsonDateTime(DateTime dt)
    {
        var jdt = new JsonDateTime();
        jdt.value = dt.ToFileTimeUtc();
        return jdt;
    }

}

[Serializable]
public class TimeData
{
    public JsonDateTime data;
}

public class TimeController : SingletonMonoBehaviour<TimeController>
{
    [Tooltip("Sử dụng biến kiểm tra có phải ngày mới hay ko?")]
    [SerializeField]
    private bool isUseCallbackForNewDay = true;

    public static Action<float> OnApplicationResume;

    public static Action OnTickUpdate;

    #region Khai báo biến

    public static Action OnIsNewDay;

    public static Action<TimeSpan> OnInitDone;

    private const string keyLastTime = "Key_Last_Time";

    private JsonDateTime timeKillAppData;
    private bool isNewDay;
    public int TimeToEndDay { get; set; }

    /// <summary>
    /// Each read reloads from storage, and an absent key yields value 0. The setter only changes
    /// the in-memory copy, which SaveLastTimeKill then writes.
    /// </summary>
    public JsonDateTime LastTimeKillApp
    {
        get
        {
            string cachedTime = "";
            if (FileUtils.HasKey(keyLastTime))
            {
                cachedTime = FileUtils.GetString(keyLastTime, "");
            }
            else
            {
                cachedTime = JsonUtility.ToJson(new JsonDateTime());
            }

            timeKillAppData = JsonUtility.FromJson<JsonDateTime>(cachedTime);
            return timeKillAppData;
        }
        set { timeKillAppData = value; }
    }

    public bool IsNewDay
    {
        get => isNewDay;
        set
        {
            isNewDay = value;
            if (value)
            {
                Debug.Log("Is New Day = TRUE");
                OnIsNewDay?.Invoke();
            }
        }
    }

    #endregion

    #region Hàm

    
    /// <summary>
    /// Converts DateTime.Now implicitly and stores it as JSON such as {"value":...}.
    /// </summary>
    public void SaveLastTimeKill()
    {
        LastTimeKillApp = DateTime.Now;
        FileUtils.SetString(keyLastTime, JsonUtility.ToJson(timeKillAppData));
    }

    #endregion

    #region Start,Update ...

    private void OnEnable()
    {
        TimeLoopController.OnTickUpdate += TickUpdate;
        TimeLoopController.OnApplicationResume += ApplicationResume;
    }

    private void OnDisable()
    {
        TimeLoopController.OnTickUpdate -= TickUpdate;
        TimeLoopController.OnApplicationResume -= ApplicationResume;
    }

    void Start()
    {
        // On a first run nothing is initialized and OnInitDone is not raised.
        if (LastTimeKillApp.value == 0)
        {
            return;
        }

        TimeSpan subTime = SubTimeFromOldToNow((DateTime) LastTimeKillApp);

        TimeToEndDay = GetTimeToEndDay(DateTime.Now);

        // Days count calendar dates, so a quit at 23:59 and a launch at 00:01 gives 1.
        if (subTime.Days >= 1)
        {
            IsNewDay = true;
        }

        OnInitDone.Invoke(subTime);
    }

    private void TickUpdate()
    {
        if (isUseCallbackForNewDay)
        {
            TimeToEndDay = GetTimeToEndDay(DateTime.Now);
            // Only the second before midnight gives 1: at 23:59:59, 86400 − 86399 = 1.
            if (TimeToEndDay == 1)
            {
                IsNewDay = true;
            }
        }

        OnTickUpdate?.Invoke();
    }

    private void ApplicationResume(float deltaTime)
    {
        OnApplicationResume?.Invoke(deltaTime);
    }


    #endregion

    #region Hàm tĩnh

    public static TimeSpan SubTimeFromOldToNow(DateTime old)
    {
        // Round-tripping through JsonDateTime yields a UTC DateTime, so both sides are converted
        // to local time before taking the date.
        var now = (DateTime) (JsonDateTime) DateTime.Now;
        return now.ToLocalTime().Date - old.ToLocalTime().Date;
    }

    public static int GetTimeToEndDay(DateTime now)
    {
        // Seconds left in the local day: at 18:30:00, 86400 − 66600 = 19800.
        return 86400 - (now.Hour * 3600 + now.Minute * 60 + now.Second);
    }

    #endregion
}
