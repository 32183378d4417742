/*
 * Holds one famous place along a course video. The class is opt-in and VideoTime has no
 * JsonProperty, so only Name, Description and ImageUrl take part in JSON.
 */
using Newtonsoft.Json;
using System;

[JsonObject(MemberSerialization.OptIn)]
public class FamousPlace : IComparable<FamousPlace>
{
    [JsonProperty("Name")]
    public string Name { get; set; }

    [JsonProperty("Description")]
    public string Description { get; set; }

    [JsonProperty("ImageUrl")]

    public string ImageUrl { get; set; }

    public float VideoTime { get; set; }

    /// <summary>
    /// Orders by VideoTime ascending; a null other sorts before this place.
    /// </summary>
    public int CompareTo(FamousPlace other)
    {
        if (other == null)
        {
            return 1;
        }
        return this.VideoTime.CompareTo(other.VideoTime);
    }
}
