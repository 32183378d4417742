/*
 * Raises OnTickUpdate once per second from a coroutine begun in Start. It measures wall-clock time
 * across app pause and resume, reporting the gap in seconds through OnApplicationResume.
 */
using System;
using System.Collections;
using UnityEngine;

public class TimeLoopController : MonoBehaviour
{
    /// <summary>
    /// Float thời gian ngủ đông của app
    /// </summary>
    public static System.Action<float> OnApplicationResume;

    /// <summary>
    /// Gọi update cho chi tiết
    /// </summary>
    public static System.Action OnTickUpdate;

    private double timeStart;
    private WaitForSeconds timeCoroutine;

    private bool isStartComplete;

    #region Khai báo biến

    public float TimeToTick { get; set; }

    public float DeltaTime { get; set; }

    #endregion

    #region Khởi tạo,Update

    private void Start()
    {
        isStartComplete = true;
        TimeToTick = 1f;
        // The wait object is built once, so changing TimeToTick afterwards leaves the interval at
        // one second.
        timeCoroutine = new WaitForSeconds(TimeToTick);
        StartCoroutine(LoopTimeUpdate());
    }

    IEnumerator LoopTimeUpdate()
    {
        while (true)
        {
            yield return timeCoroutine;
            OnTickUpdate?.Invoke();
        }
    }

    #endregion

    #region Hàm

    private void OnApplicationPause(bool pause)
    {
        // Pause events before Start are ignored, so no resume is reported without a matching start
        // time.
        if (!isStartComplete) return;

        if (pause)
        {
            timeStart = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
        }
        else
        {
            double end = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
            // The cast truncates fractional milliseconds before dividing: 2500.7 ms gives 2.5 s.
            DeltaTime = (int) (end - timeStart) / 1000f;
            // A zero gap is not reported.
            if (DeltaTime > 0)
            {
                OnApplicationResume?.Invoke(DeltaTime);
            }
        }
    }

    #endregion
}
