using Networking;

using Networking.Attributes;

/// <summary>
/// Reserves a course for the signed-in player, who is identified by the token rather than the body.
/// </summary>
[Path("api/players/course-reserved")]
public class PostRegisterCourseRequest : RequestBase<PostRegisterCourseRequest.PostObject, PostRegisterCourseRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PostObject
    {
        /// <summary>
        /// 予約したコースのID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("courseId")]
        public int CourseId;
    }

    /// <summary>
    /// API Response data.
    /// </summary>
    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }

    /// <summary>
    /// This request is authorized, so it cannot be sent before login.
    /// </summary>
    public override bool IsAuthorize => true;
}
