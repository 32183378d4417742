/*
 * Asks "api/ranking-point/condition/count" for a count. The body must be a bare JSON number such
 * as 7, which DeserializeObject<int> reads into ResponceObject.count; a body that is an object or
 * not a number makes it throw.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;
using UnityEngine;

[Path("api/ranking-point/condition/count")]
public class GetRankingPointConditionCountRequest : RequestBase<GetRankingPointConditionCountRequest.PostObject, GetRankingPointConditionCountRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        count = JsonConvert.DeserializeObject<int>(Data)
    };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public int count;
    }
}
