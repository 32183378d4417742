/*
 * Sends an empty PatchObject to "api/subscription/renewal". No parsing is overridden, and the
 * response type adds nothing to ResponceObjectBase.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/subscription/renewal")]
public class PatchSubscriptionRenewalRequest : RequestBase<PatchSubscriptionRenewalRequest.PatchObject, PatchSubscriptionRenewalRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PatchObject { }

    [Serializable]
    public class ResponseObject : ResponceObjectBase { }
}
