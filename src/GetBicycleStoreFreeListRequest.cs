/*
 * Fetches the free bicycle list, and unlike the other bicycle requests it returns false for
 * IsAuthorize. The body is an object holding an items array. It is read through
 * BicycleRegisterInfo and returned whole rather than unwrapped.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/bicycle/free")]
public class GetBicycleStoreFreeListRequest : RequestBase<GetBicycleStoreFreeListRequest.PostObject, GetBicycleStoreFreeListRequest.ResponceObject>
{
    public override bool IsAuthorize => false;
    [Serializable]
    public class PostObject
    { }

    [Serializable]
    public class ResponceObject
    {
        public BicycleRegisterInfo result;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<BicycleRegisterInfo>(Data)
            };
        }
    }
}

[Serializable]
public class BicycleRegisterInfo
{
    public Bicycle[] items;
}
