/*
 * Sends weekly mission progress as a single integer under the JSON key "progress"; the daily and
 * event requests have the same shape and differ only in path.
 */
using Networking;

using Networking.Attributes;

[Path("api/mission-weekly-player/")]
public class PutUpdatWeeklyMissionProgessRequest : RequestBase<PutUpdatWeeklyMissionProgessRequest.PutObject, PutUpdatWeeklyMissionProgessRequest.ResponseObject>
{
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// ランダムミッションの進捗
        /// </summary>
        [Newtonsoft.Json.JsonProperty("progress")]
        public int Progress;
    }

    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }

    public override bool IsAuthorize => true;
}
