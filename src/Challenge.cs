/*
 * Holds one challenge's data. Under OptIn, only the four JsonProperty members are serialized,
 * while IsCompleted and IsSuccess are runtime state.
 */
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[JsonObject(MemberSerialization.OptIn)]
public class Challenge
{
    [JsonProperty("id")]
    public ChallengeId Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("endTime")]
    public int EndTime { get; set; }

    [JsonProperty("current")]
    public int Current { get; set; }

    public bool IsCompleted { get; set; }
    public bool IsSuccess { get; set; }
}
