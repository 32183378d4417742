/*
 * String status values for a video: open, live and ended.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
public class VideoStatus
{
    public static string OPEN = "OPEN";
    public static string LIVE = "LIVE";
    public static string END = "END";
}
