using System.Linq;

/// <summary>
/// Mission helpers for the course lists.
/// </summary>
public static class MissionData
{
    /// <summary>
    /// Courses with open missions come first, and among them the one whose most urgent mission has
    /// the lower priority number. Returns 0 when neither decides.
    /// </summary>
    public static int CompareMission(MissionPlayer[] x, MissionPlayer[] y)
    {
        int? px = TopPriority(x), py = TopPriority(y);
        if (px == py) return 0;
        if (px == null) return 1;
        if (py == null) return -1;
        return px.Value.CompareTo(py.Value);
    }

    private static int? TopPriority(MissionPlayer[] missions)
    {
        var open = missions?.Where(m => m != null && !IsFinished(m)).ToList();
        return open == null || open.Count == 0 ? (int?)null : open.Min(m => m.priority);
    }

    // progress and completeCondition are floats, so they are compared with a tolerance.
    private static bool IsFinished(MissionPlayer mission)
    {
        return mission.progress >= mission.completeCondition - 0.001f;
    }
}
