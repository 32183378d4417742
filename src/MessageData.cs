using System;

/// <summary>
/// A "MESSAGE" of the game room: type is a MessageDataType name; data the rider it is about.
/// </summary>
[Serializable]
public class MessageData
{
    public string type;
    public string overTakedPlayerName;
    public Place place;
    public MessagePlayerData data;
}

[Serializable]
public class MessagePlayerData
{
    public int userId;
    public string name;
    public int rank;
    public float distance;
}

public enum MessageDataType
{
    PLAYER_OVERTAKE,
    PLAYER_FINISH,
    PLAYER_LEAVE
}
