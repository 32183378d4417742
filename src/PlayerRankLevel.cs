using System;

/// <summary>
/// A player's place in the ranking-point ranking: RankId is the rank level (0 = none), Position the
/// place in the list (0 = not ranked).
/// </summary>
[Serializable]
public class PlayerRankLevel
{
    public int RankId;
    public int Position;
    public int score;
}

/// <summary>
/// One row of the ranking-point ranking.
/// </summary>
[Serializable]
public class PlayerScore
{
    public int playerId;
    public int? position;
    public int score;
    public int RankId;
    public RecordPlayerInfo player;

    /// <summary>The place, 0 when the server sent none.</summary>
    public int Position => position ?? 0;
}

/// <summary>
/// The public profile of a rider as records and share rides show it.
/// </summary>
[Serializable]
public class RecordPlayerInfo
{
    public int userId;
    public string nickname;
    public int iconId;
    public string iconUrl;
    public string introduction;
    public PlayerRankLevel rankPlayer;
}

/// <summary>
/// A rider's record on a course.
/// </summary>
[Serializable]
public class PlayerRecord
{
    public int userId;
    public int time;
    public RecordPlayerInfo player;
}

/// <summary>
/// A ghost of the course (an item of api/ghost): the rider's best time in milliseconds. bikePlayer
/// and playerResultSlot are the objects that show it during and after the ride.
/// </summary>
[Serializable]
public class GhostInfo : IComparable<GhostInfo>
{
    public int id;
    public int time;
    public string name;
    public string displayName;
    public int iconId;
    public string iconUrl;
    [NonSerialized] public BikePlayer bikePlayer;
    [NonSerialized] public PlayerResultSlot playerResultSlot;

    // The result's ranking sorts by time, fastest first.
    public int CompareTo(GhostInfo other) => time.CompareTo(other.time);
}
