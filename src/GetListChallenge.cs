/*
 * Fetches challenges. The body is an object with total and a data array, deserialized whole into
 * ListChallenges so callers get both values.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/challenge/")]
public class GetListChallenge : RequestBase<GetListChallenge.PostObject, GetListChallenge.ResponceObject>
{
    public override bool IsAuthorize => true;
    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public ListChallenges challenges;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                challenges = Newtonsoft.Json.JsonConvert.DeserializeObject<ListChallenges>(Data)
            };
        }
    }
}

public class ListChallenges
{
    public int total;
    public Challenges[] data;
}

/// <summary>
/// One challenge. startTime and endTime are integers rather than date strings, and success and
/// complete are separate flags.
/// </summary>
[UnityEngine.SerializeField]
public class Challenges
{
    public int courseId;
    public string name;
    public string field;
    public int target;
    public int startTime;
    public int endTime;
    public string calculatorMethod;
    public bool success;
    public bool complete;
}
