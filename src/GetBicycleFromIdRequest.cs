/*
 * Fetches one bicycle and defines StoreBase, the item shape shared by bicycles and helmets. The
 * body is deserialized straight into a Bicycle, which adds nothing to StoreBase.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/bicycle/")]
public class GetBicycleFromIdRequest : RequestBase<GetBicycleFromIdRequest.PostObject, GetBicycleFromIdRequest.ResponceObject>
{
    public override bool IsAuthorize => true;
    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public Bicycle bicycle;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                bicycle = Newtonsoft.Json.JsonConvert.DeserializeObject<Bicycle>(Data)
            };
        }
    }
}

[Serializable]
public class Bicycle : StoreBase
{
}

[Serializable]
public class StoreBase
{
    public int id;
    public string name;
    public string overview;
    public int iconId;
    public string iconUrl;
    public int price;
    public int ownerStatus;
    public int useStatus;
    public string startDate;
    public string endDate;
    /// <summary>
    /// True when the current time is before startDate or after endDate, so a time equal to either
    /// bound counts as not expired. Both strings go through WorldTimeAPI.ParseDateTime, and the
    /// clock is read once for each comparison.
    /// </summary>
    public bool IsExpired {
        get {
            DateTime dateStart = WorldTimeAPI.Instance.ParseDateTime(startDate);
            DateTime dateEnd = WorldTimeAPI.Instance.ParseDateTime(endDate);
            if (dateStart > WorldTimeAPI.Instance.GetCurrentDateTime() || WorldTimeAPI.Instance.GetCurrentDateTime() > dateEnd)
                return true;
            else
                return false;
        } 
    }
}
