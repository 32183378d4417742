/*
 * Retrieves the list of ranking-point conditions from "api/ranking-point/condition". The response
 * body is read as a JSON array of RankingPointConditionModel and exposed as ResponceObject.ranks.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;
using UnityEngine;

[Path("api/ranking-point/condition")]
public class GetRankingPointConditionRequest : RequestBase<GetRankingPointConditionRequest.PostObject, GetRankingPointConditionRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        ranks = JsonConvert.DeserializeObject<RankingPointConditionModel[]>(Data)
    };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public RankingPointConditionModel[] ranks;
    }
}

/// <summary>
/// Each entry is one condition. completeCondition and reward are whole numbers here, unlike
/// MissionPlayer, where completeCondition is a float. type is an integer code with no mapping in
/// this code.
/// </summary>
[Serializable]
public class RankingPointConditionModel
{
    /// <summary>ランキングポイント条件番号</summary>
    public int id;

    /// <summary>ポイント種類</summary>
    public int type;

    /// <summary>ランキングポイント条件説明文</summary>
    public string description;

    /// <summary>完了条件</summary>
    public int completeCondition;

    /// <summary>獲得ポイント数</summary>
    public int reward;
}
