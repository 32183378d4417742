using UnityEngine;

/// <summary>
/// Loads the data the home screens start from: the number of courses, fetched again whenever a
/// course is created, changed or deleted.
/// </summary>
public class InitData : MonoBehaviour
{
    private void Start()
    {
        GetCourseCount().Forget();
    }

    public async UniTask GetCourseCount()
    {
        int courseCount = await Networking.Api.Courses.GetCourseCount();
        // Zero counts as a failed fetch and keeps the earlier value.
        if (courseCount != 0)
            RuntimeData.courseCount = courseCount;
        else
            Debug.LogError("Can't get COURSE COUNT");
    }
}
