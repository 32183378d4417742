using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Timed callbacks without a MonoBehaviour of the caller's own. They run on a runner object of the
/// current scene, so a scene change ends them; Stop ends one earlier.
/// </summary>
public class CoroutineUtils
{
    private static Runner runner;
    private Coroutine coroutine;

    private class Runner : MonoBehaviour
    {
    }

    /// <summary>
    /// Calls action once after delay seconds.
    /// </summary>
    public static CoroutineUtils CreateCoroutine(float delay, Action action)
    {
        return Start(Delay(delay, action));
    }

    /// <summary>
    /// Calls onTick every interval seconds with the tick count (1, 2, 3...) until stopped.
    /// </summary>
    public static CoroutineUtils CreateCoroutineRepeat(float interval, Action<int> onTick)
    {
        return Start(Repeat(interval, onTick));
    }

    /// <summary>
    /// Splits totalTime into steps ticks: onTick gets 0, 1, ... steps - 1 at the start of each step,
    /// and onFinish runs when totalTime has passed.
    /// </summary>
    public static CoroutineUtils CreateCoroutineByTotalTime(float totalTime, int steps, Action onFinish, Action<int> onTick)
    {
        return Start(ByTotalTime(totalTime, steps, onFinish, onTick));
    }

    public void Stop()
    {
        if (coroutine != null && runner != null)
            runner.StopCoroutine(coroutine);
        coroutine = null;
    }

    private static CoroutineUtils Start(IEnumerator routine)
    {
        if (runner == null)
            runner = new GameObject("CoroutineUtils").AddComponent<Runner>();
        return new CoroutineUtils { coroutine = runner.StartCoroutine(routine) };
    }

    private static IEnumerator Delay(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action?.Invoke();
    }

    private static IEnumerator Repeat(float interval, Action<int> onTick)
    {
        int tick = 0;
        while (true)
        {
            yield return new WaitForSeconds(interval);
            onTick?.Invoke(++tick);
        }
    }

    private static IEnumerator ByTotalTime(float totalTime, int steps, Action onFinish, Action<int> onTick)
    {
        // No steps: no tick, onFinish at once (a start with no count-down).
        float step = steps > 0 ? totalTime / steps : 0;
        for (int i = 0; i < steps; i++)
        {
            onTick?.Invoke(i);
            yield return new WaitForSeconds(step);
        }
        onFinish?.Invoke();
    }
}
