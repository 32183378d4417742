using UnityEngine;

/// <summary>
/// Hides a notification banner after it has been shown for duration seconds: TimerOn starts the
/// count, and at the end the banner's animator plays "Out".
/// </summary>
public class Timer : MonoBehaviour
{
    [SerializeField] private float duration = 5f;

    private float elapsed;
    private bool timerOn;

    public bool TimerOn
    {
        get => timerOn;
        set
        {
            timerOn = value;
            elapsed = 0;
        }
    }

    private void Update()
    {
        if (!timerOn)
            return;
        elapsed += Time.deltaTime;
        if (elapsed < duration)
            return;
        TimerOn = false;
        GetComponent<Animator>().SetTrigger("Out");
    }
}
