/// <summary>
/// The rider's animator triggers; the name is the trigger. None sets nothing.
/// </summary>
public enum ENameAnimation
{
    None,
    Prepare,
    Start,
    RunNow,
    SpeedUp,
    FinishRoad
}
