/*
 * Fetches courses from "api/players/courses/1" and parses the body as a Course array into
 * eventInfos. GetRegisteredRaceRequest is identical except that its path ends in 2 and its field
 * is named raceInfos.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

/// <summary>
/// 参加するイベント情報を取得
/// </summary>
[Path("api/players/courses/1")]
public class GetRegisteredEventRequest : RequestBase<GetRegisteredEventRequest.PostObject, GetRegisteredEventRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        eventInfos = JsonConvert.DeserializeObject<Course[]>(Data)
    };

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        /// <summary>イベントリスト</summary>
        public Course[] eventInfos;
    }
}
