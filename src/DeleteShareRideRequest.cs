/*
 * An authorized call to the share-rides path, with an empty request body and a response that
 * carries only base fields.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/share-rides/")]
public class DeleteShareRideRequest : RequestBase<DeleteShareRideRequest.DeleteObject, DeleteShareRideRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }

    [Serializable]
    public class DeleteObject
    {
    }
}
