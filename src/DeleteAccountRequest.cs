/*
 * An authorized call to the exit endpoint, sending an empty body and expecting a response that
 * holds only base fields.
 */
using Networking;
using Networking.Attributes;
using System;

[Path("api/exit")]
public class DeleteAccountRequest : RequestBase<DeleteAccountRequest.DeleteObject, DeleteAccountRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class DeleteObject
    {
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}
