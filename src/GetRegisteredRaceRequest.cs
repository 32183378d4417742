/*
 * Mirrors GetRegisteredEventRequest with the path ending in 2. The body is read as a JSON array of
 * Course and stored in raceInfos, so both lists share one element type and one parsing path.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

/// <summary>
/// 参加するレース情報を取得
/// </summary>
[Path("api/players/courses/2")]
public class GetRegisteredRaceRequest : RequestBase<GetRegisteredRaceRequest.PostObject, GetRegisteredRaceRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        raceInfos = JsonConvert.DeserializeObject<Course[]>(Data)
    };

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        /// <summary>レースリスト</summary>
        public Course[] raceInfos;
    }
}
