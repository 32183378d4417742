/*
 * Requests a count from "api/course-reserved/count/". The body must be a bare JSON integer, read
 * directly into ResponceObject.count, unlike GetSpecialItemCountRequest, whose body is an object
 * holding the count.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

/// <summary>
/// 予約視聴のカウントを行います
/// </summary>
[Path("api/course-reserved/count/")]
public class GetReservedCountRequest : RequestBase<GetReservedCountRequest.PostObject, GetReservedCountRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject { count = JsonConvert.DeserializeObject<int>(Data) };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public int count;
    }
}
