using Networking;

using Networking.Attributes;

/// <summary>
/// Equips an avatar the player already owns.
/// </summary>
[Path("api/players/avatar")]
public class PutCustomizeAvatarRequest : RequestBase<PutCustomizeAvatarRequest.PutObject, PutCustomizeAvatarRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// アバターのID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("avatarId")]
        public int Id;
    }

    /// <summary>
    /// API Response data.
    /// </summary>
    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }

    /// <summary>
    /// This request is authorized, so it cannot be sent before login.
    /// </summary>
    public override bool IsAuthorize => true;
}
