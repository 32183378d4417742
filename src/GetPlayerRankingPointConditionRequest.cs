/*
 * Requests the player's ranking-point condition records. The response body must be a JSON array,
 * which JsonConvert turns into PlayerRankingPointCondition entries stored in ResponceObject.ranks.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;
using UnityEngine;

[Path("api/ranking-point/condition-by-player")]
public class GetPlayerRankingPointConditionRequest : RequestBase<GetPlayerRankingPointConditionRequest.PostObject, GetPlayerRankingPointConditionRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        ranks = JsonConvert.DeserializeObject<PlayerRankingPointCondition[]>(Data)
    };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public PlayerRankingPointCondition[] ranks;
    }
}

/// <summary>
/// One record per condition for a user, holding three integer ids; status is a plain int, and
/// nothing in this code maps its values.
/// </summary>
[Serializable]
public class PlayerRankingPointCondition
{
    /// <summary>ランキングポイント条件番号</summary>
    public int id;

    /// <summary>ランキングポイント条件ID</summary>
    public int rankingPointConditionId;

    /// <summary>プレイヤーID</summary>
    public int userId;

    /// <summary>ごちゃ混ぜ 独自定義ある</summary>
    public int status;
}
