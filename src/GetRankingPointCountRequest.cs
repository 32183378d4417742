/*
 * Fetches a single number from "api/ranking-point/count". The body must be a bare JSON integer,
 * which is deserialized straight into ResponceObject.rankingPointCount; any other shape makes
 * DeserializeObject<int> throw.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;
using UnityEngine;

[Path("api/ranking-point/count")]
public class GetRankingPointCountRequest : RequestBase<GetRankingPointCountRequest.PostObject, GetRankingPointCountRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        rankingPointCount = JsonConvert.DeserializeObject<int>(Data)
    };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public int rankingPointCount;
    }
}
