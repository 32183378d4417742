/*
 * Holds one music entry that GetAudioRequest parses, along with an AudioClip field.
 */
using UnityEngine;

[System.Serializable]
public class SoundAdmin
{
    public int id;
    public string title;
    public string path;
    public string createdAt;
    public AudioClip audio;
}
