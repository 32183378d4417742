/*
 * String status values a mission can take, compared as plain strings.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
public class MissionStatus
{
    public static string UNCOMPLETED = "UNCOMPLETED";
    public static string COMPLETED = "COMPLETED";
    public static string FINISHED = "FINISHED";
}
