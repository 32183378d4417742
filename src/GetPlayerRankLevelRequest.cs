using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

/// <summary>
/// A player's place in the ranking-point ranking; the caller appends the user id to the path.
/// </summary>
[Path("api/ranking-point/rank-level/")]
public class GetPlayerRankLevelRequest : RequestBase<GetPlayerRankLevelRequest.PostObject, GetPlayerRankLevelRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        rankLevel = JsonConvert.DeserializeObject<PlayerRankLevel>(Data)
    };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public PlayerRankLevel rankLevel;
    }
}

/// <summary>
/// The ranking-point ranking as a bare JSON array of rows ordered by position.
/// </summary>
[Path("api/ranking-point/ranking")]
public class GetPlayerRankingScoreRequest : RequestBase<GetPlayerRankingScoreRequest.PostObject, GetPlayerRankingScoreRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        players = JsonConvert.DeserializeObject<PlayerScore[]>(Data)
    };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public PlayerScore[] players;
    }
}
