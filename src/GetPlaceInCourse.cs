/*
 * Fetches place data from api/place and deserializes the whole body into a single ListPlace,
 * stored as listPlace. A body of JSON null leaves listPlace null instead of throwing.
 */
using Networking;
using Networking.Attributes;
using UnityEngine;
using Newtonsoft.Json;
using System;

[Path("api/place")]
public class GetPlaceInCourse : RequestBase<GetPlaceInCourse.PostObject, GetPlaceInCourse.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        public ListPlace listPlace;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                listPlace = Newtonsoft.Json.JsonConvert.DeserializeObject<ListPlace>(Data)
            };
        }
    }
}
