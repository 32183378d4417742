/*
 * Loads ranking-point entries from "api/ranking-point" as a JSON array of RankingPoint and places
 * them in ResponceObject.rankingPoints.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;
using UnityEngine;

[Path("api/ranking-point")]
public class GetRankingPointRequest : RequestBase<GetRankingPointRequest.PostObject, GetRankingPointRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        rankingPoints = JsonConvert.DeserializeObject<RankingPoint[]>(Data)
    };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public RankingPoint[] rankingPoints;
    }
}

/// <summary>
/// Each entry pairs a label with an integer point value. urlIcon is kept as the raw string from the
/// server and is not loaded or checked here.
/// </summary>
[Serializable]
public class RankingPoint
{
    /// <summary>ランキング"ポイント"番号</summary>
    public int id;

    /// <summary>ランキングポイント説明文</summary>
    public string name;

    /// <summary>ランキングポイント値</summary>
    public int point;

    /// <summary>ランキングポイント種別アイコン画像</summary>
    public string urlIcon;
}
