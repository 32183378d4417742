/*
 * Fetches the course count. Unlike the bicycle and helmet counts, the body is a bare JSON integer,
 * so it is deserialized straight to int rather than through Amount. A non-numeric body makes
 * JsonConvert throw.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/course/count")]
public class GetCourseCountRequest : RequestBase<GetCourseCountRequest.PostObject, GetCourseCountRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        public int courseCount;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                courseCount = Newtonsoft.Json.JsonConvert.DeserializeObject<int>(Data)
            };
        }
    }
}
