/*
 * A call to the update path whose response text is parsed with Newtonsoft into an AppVersionInfo
 * and wrapped in a response object.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/update/lastest")]
public class GetAppVersionInfoRequest : RequestBase<GetAppVersionInfoRequest.PostObject, GetAppVersionInfoRequest.ResponceObject>
{
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                appVersion = JsonConvert.DeserializeObject<WELVOVEX.AppVersionInfo>(Data != "{}" ? Data : string.Empty),
            };
        }
    }

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public WELVOVEX.AppVersionInfo appVersion;
    }
}
