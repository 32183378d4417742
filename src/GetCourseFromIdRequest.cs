/*
 * Fetches one course and deserializes the whole body into a Course. Its path ends in a slash,
 * unlike the api/course list request. A body of JSON null leaves course null.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/course/")]
public class GetCourseFromIdRequest : RequestBase<GetCourseFromIdRequest.PostObject, GetCourseFromIdRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        public Course course;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                course = Newtonsoft.Json.JsonConvert.DeserializeObject<Course>(Data)
            };
        }
    }
}
