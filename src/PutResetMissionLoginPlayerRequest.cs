/*
 * Authorized reset of the player's login missions; the body has no fields, so the path alone names
 * the action.
 */
using Networking;

using Networking.Attributes;

/// <summary>
/// Shares the mission-login-player prefix with the count-day and login-progress requests.
/// </summary>
[Path("api/mission-login-player/reset-mission-login-player")]
public class PutResetMissionLoginPlayerRequest : RequestBase<PutResetMissionLoginPlayerRequest.PutObject, PutResetMissionLoginPlayerRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        
    }

    /// <summary>
    /// API Response data.
    /// </summary>
    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }

    public override bool IsAuthorize => true;
}
