using Networking;

using Networking.Attributes;

/// <summary>
/// Equips a helmet the player already owns.
/// </summary>
[Path("api/players/helmet")]
public class PutCustomizeHelmetRequest : RequestBase<PutCustomizeHelmetRequest.PutObject, PutCustomizeHelmetRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// ヘルメットのID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("helmetId")]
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
