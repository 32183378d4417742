/*
 * Fetches free-ride courses. The body is a bare JSON array read into Course[], the same model the
 * course list requests use, and stored as freeRideInfos.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/course/freeride")]
public class GetFreeRideRequest : RequestBase<GetFreeRideRequest.PostObject, GetFreeRideRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject{ }

    [Serializable]
    public class ResponceObject
    {
        public Course[] freeRideInfos;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                freeRideInfos = Newtonsoft.Json.JsonConvert.DeserializeObject<Course[]>(Data)
            };
        }
    }
}
