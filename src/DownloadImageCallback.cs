using System;
using UnityEngine;

/// <summary>
/// Callback helpers for image downloads.
/// </summary>
public class DownloadImageCallback
{
    /// <summary>
    /// This is Unity Destroy problem resolve point
    /// Please read description: 
    /// https://blogs.unity3d.com/2014/05/06/custom-operators-should-we-keep-them/
    /// Example:
    /// if (callback.Target == null && ValidateTargetOfCallback (callback))
    /// {
    ///     Logger.Error ("callback target is null but not destroyed");
    /// } else {
    ///     callback();
    /// }
    /// </summary>
    public static bool ValidateTargetOfCallback(Delegate callback)
    {
        // A null delegate counts as invalid.
        if (callback == null)
        {
            return false;
        }

        // For a Unity object that has been destroyed, the C# reference stays non-null but Unity's
        // overloaded == reports it as null.
        var unityObj = callback.Target as UnityEngine.Object;
        // ReferenceEquals rules out non-Unity targets and static methods. The bool conversion then
        // detects a destroyed Unity object.
        if (!ReferenceEquals(unityObj, null) && !unityObj)
        {
            UnityEngine.Debug.LogError("Validation: target callback has been destroyed.");
            return false;
        }
        // Static methods and plain C# targets pass this check.
        return true;
    }

    /// <summary>
    /// Receives the loaded sprite together with the caller's extra parameters.
    /// </summary>
    public delegate void DownloadComplete(Sprite tex, object[] @params);
}
