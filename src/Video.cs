/*
 * Serializable record of one video, with its ids, name, URL and size.
 */
using System;

[Serializable]
public class Video
{
    public int id;
    public string name;
    public int resolutionId;
    public string videoUrl;
    public int freerideId;
    public float size;
}
