using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves a picture of the screen under persistentDataPath/Captures and returns the file path.
/// </summary>
public class CaptureScreen : MonoBehaviour
{
    public string Capture()
    {
        string folder = Path.Combine(Application.persistentDataPath, "Captures");
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png");
        ScreenCapture.CaptureScreenshot(path);
        return path;
    }
}
