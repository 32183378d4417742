/*
 * Sends daily mission progress as one integer under the JSON key "progress"; the weekly and event
 * requests share this shape and differ only in their path.
 */
using Networking;

using Networking.Attributes;

[Path("api/mission-daily-player/")]
public class PutUpdateDailyMissionProgessRequest : RequestBase<PutUpdateDailyMissionProgessRequest.PutObject, PutUpdateDailyMissionProgessRequest.ResponseObject>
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
