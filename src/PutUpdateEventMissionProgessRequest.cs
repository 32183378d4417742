/*
 * Sends event mission progress as one integer under the JSON key "progress"; apart from the path
 * it matches the weekly and daily progress requests.
 */
using Networking;

using Networking.Attributes;

[Path("api/mission-event-player/")]
public class PutUpdateEventMissionProgessRequest : RequestBase<PutUpdateEventMissionProgessRequest.PutObject, PutUpdateEventMissionProgessRequest.ResponseObject>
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
