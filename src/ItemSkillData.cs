/*
 * Message body for item uses, serialized with JsonUtility.
 */
using System;

[Serializable]
public class ItemSkillData
{
    public int id;
    public int userId;
    public int rank;
    public string sessionId;
    public ItemAction action;
}
