using Networking;

using Networking.Attributes;

/// <summary>
/// Marks a target (type "course" and its id) as a favorite of the player; sent with DELETE it
/// removes the mark. Course lists then carry isFavorite.
/// </summary>
[Path("api/favorite")]
public class PostFavoriteRequest : RequestBase<PostFavoriteRequest.PostObject, PostFavoriteRequest.ResponseObject>
{
    [System.Serializable]
    public class PostObject
    {
        [Newtonsoft.Json.JsonProperty("targetId")]
        public int TargetId;

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type;
    }

    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }

    public override bool IsAuthorize => true;
}
