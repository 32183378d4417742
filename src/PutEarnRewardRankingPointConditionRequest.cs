/*
 * Claims the reward for one ranking point condition, sending its ID in the body under the key
 * "id".
 */
using Networking;

using Networking.Attributes;

/// <summary>
/// The route text contains a {0} composite-format slot, the place a string.Format argument would
/// go.
/// </summary>
[Path("api/ranking-point/condition/{0}/earn-reward")]
public class PutEarnRewardRankingPointConditionRequest : RequestBase<PutEarnRewardRankingPointConditionRequest.PutObject, PutEarnRewardRankingPointConditionRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// ランキングポイント状態（プレイヤー）ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id")]
        public int Id;
    }

    /// <summary>
    /// API Response data.
    /// </summary>
    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }

    public override bool IsAuthorize => true;
}
