using System;
using System.Collections.Generic;

/// <summary>
/// The course file a course's mapUrl points at: { "CourseInfo": { ... } }.
/// </summary>
[Serializable]
public class CourseData
{
    public CourseInfo CourseInfo;
}

/// <summary>
/// The app's model of one course: its route with altitude and video time per point, the
/// viewpoints along it and the video files. Saved as JSON before a ride and read back in the game
/// scene.
/// </summary>
[Serializable]
public class CourseInfo
{
    public string ID;
    public string Name;
    public string Overview;
    public string StreamVideo;
    public bool isRace360;
    /// <summary>Road width in metres.</summary>
    public float RoadWidth;
    public string shareRideId;
    public List<GeometryInfo> GeometryList = new List<GeometryInfo>();
    /// <summary>360 viewpoints shown on the mini map.</summary>
    public List<Place> PointList = new List<Place>();
    /// <summary>Famous places along the route.</summary>
    public List<Place> PlaceList = new List<Place>();
    public List<VideoInfo> VideoList = new List<VideoInfo>();
    public List<Resolution> listResolution;
    public List<int> listIdSound;
}

/// <summary>
/// One point of the route: Distance is metres from the start, VideoTime the second of the course
/// video at which the rider passes it.
/// </summary>
[Serializable]
public class GeometryInfo
{
    public double Latitude;
    public double Longitude;
    public float Altitude;
    public float Distance;
    public float VideoTime;
}

/// <summary>
/// A point of the course path in world space, as the game room sends it.
/// </summary>
[Serializable]
public class Geometry
{
    public float x;
    public float y;
    public float z;
}

/// <summary>
/// A place along the course: a 360 viewpoint (Side names the photo side) or a famous place.
/// </summary>
[Serializable]
public class Place
{
    public string Name;
    public string Description;
    public string ImageUrl;
    public string Side;
    public double Latitude;
    public double Longitude;
    public double Altitude;
    public float VideoTime;
}

/// <summary>
/// One encoding of the course video: Size in bytes, Quality the vertical resolution.
/// </summary>
[Serializable]
public class VideoInfo
{
    public string URL;
    public long Size;
    public int Quality;
}

/// <summary>
/// A famous place as the training map lists it.
/// </summary>
[Serializable]
public class FamousPlaceInfo
{
    public string Name;
    public string Description;
    public float Longitude;
    public float Latitude;
    public float Altitude;
    public int VideoTime;
}
