/*
 * Defines the course list requests and the course data model. GetCourseRequest and
 * GetVRCourseRequest differ only in their path, and both read a bare JSON array into Course[].
 * Course is also the model for the free-ride, share-ride and course-by-id data.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/course")]
public class GetCourseRequest : RequestBase<GetCourseRequest.PostObject, GetCourseRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject{ }

    [Serializable]
    public class ResponceObject
    {
        public Course[] courses;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                courses = Newtonsoft.Json.JsonConvert.DeserializeObject<Course[]>(Data)
            };
        }
    }
}

[Path("api/course/vr")]
public class GetVRCourseRequest : RequestBase<GetVRCourseRequest.PostObject, GetVRCourseRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        public Course[] courses;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                courses = Newtonsoft.Json.JsonConvert.DeserializeObject<Course[]>(Data)
            };
        }
    }
}

/// <summary>
/// Fields declared int? or float? stay null when the JSON value is null or absent, so readers must
/// check HasValue first. Plain numeric fields fall back to 0 instead. Date fields such as
/// startDate, endDate and createdAt stay unparsed strings.
/// </summary>
[Serializable]
public class Course
{
    public int id;
    public string name;
    public string overview;
    public int type;
    public int? playerNumber;
    public int? videoId;
    public int? resolutionId;
    public Resolution[] resolutions;
    public string videoUrlOne;
    public string videoUrlTwo;
    public string videoUrlThree;
    public string videoUrlFour;
    public int videoTime;
    public int? reservedPlayerNumber;
    public int? spectatorNumber;
    public string startDate;
    public string endDate;
    public int? item;
    public string[] recordPlayerProId;
    public int? ratingStar;
    public int? laps;
    public float? lapDistance;
    public float totalDistance;
    public float? slopeMax;
    public float? slopeAverage;
    public string venue;
    public string mapUrl;
    public string streamVideo;
    public string imageUrl;
    public string[] tags;
    public int year;
    public int month;
    public int day;
    public int joinNumber;
    public int[] musicId;
    public bool isFavorite;
    public MissionPlayer[] missions;
    public string createdAt;
    public string slopeType;
    public string streamVideo180;
    public int? ghostPriorityId;
}

/// <summary>
/// A shared ride session that embeds its Course, its host and the registered Players. startAt and
/// finishAt are kept as strings.
/// </summary>
[Serializable]
public class ShareRideCourse
{
    public int id;
    public string title;
    public string description;
    public string startAt;
    public string finishAt;
    public int maxPlayer;
    public int minPlayer;
    public bool isActiveVoiceChat;
    public string thumbnailUrl;
    public int status;
    public Course course;
    public int hostId;
    public string hostName;
    public UIItemListCourse uiItem;
    public Players[] players;
    public bool isUserRegisted; //現在のユーザがエントリーしてるかどうかのフラグ
    public bool isUserJoined;
    public UserInfo userHost;
}

/// <summary>
/// One playable quality of the course video, as listed in Course.resolutions.
/// </summary>
public class Resolution {
    public string url;
    public int size;
    public string quality;
}

/// <summary>
/// An entry in ShareRideCourse.players. registerAt is typed DateTime, so Json.NET parses it during
/// deserialization, unlike the string date fields elsewhere.
/// </summary>
public class Players {
    public int playerId;
    public DateTime registerAt;
}
