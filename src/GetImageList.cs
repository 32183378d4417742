/*
 * Fetches the images listed under api/images/ads/display. The body is a bare JSON array of
 * ImageHome, each with an id, name, image url and link.
 */
using Networking;
using Networking.Attributes;
using System;
[Path("api/images/ads/display")]
public class GetImageListHome : RequestBase<GetImageListHome.PostObject, GetImageListHome.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public ImageHome[] imageHome;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                imageHome = Newtonsoft.Json.JsonConvert.DeserializeObject<ImageHome[]>(Data)
            };
        }
    }
}

/// <summary>
/// Holds the same elements under a data key. The request above reads the bare array directly
/// instead.
/// </summary>
public class ListImageHome
{
    public ImageHome[] data;
}

[UnityEngine.SerializeField]
public class ImageHome
{
    public int id;
    public string name;
    public string url;
    public string link;
}
