/*
 * An authorized call to the event-reserved endpoint that sends a single event id and expects a
 * response with only base fields.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/players/event-reserved")]
public class DeleteRegisterEventRequest : RequestBase<DeleteRegisterEventRequest.DeleteObject, DeleteRegisterEventRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class DeleteObject
    {
        /// <summary>
        /// Serialized under the JSON key eventId.
        /// </summary>
        [JsonProperty("eventId")]
        public int EventId;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}
