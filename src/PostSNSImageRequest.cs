/*
 * Declares two authorized share-upload requests with empty bodies, one per service path; only the
 * Facebook response carries a field, a url string.
 */
using Networking;
using Networking.Attributes;
using System;


[Path("api/players/share-upload")]
public class PostFacebookImage : RequestBase<PostFacebookImage.postObject, PostFacebookImage.requestObject>
{
    [Serializable]
    public class postObject
    {
        
    }

    /// <summary>
    /// Although named requestObject, it fills RequestBase's second type argument, the response
    /// slot.
    /// </summary>
    [Serializable]
    public class requestObject
    {
        [Newtonsoft.Json.JsonProperty("url")]
        public string url;
    }

    public override bool IsAuthorize => true;
}

[Path("api/players/twitter/upload")]
public class PostTwitterImage : RequestBase<PostTwitterImage.postObject, PostTwitterImage.requestObject>
{
    [Serializable]
    public class postObject
    {

    }
    [Serializable]
    public class requestObject
    {
    }

    public override bool IsAuthorize => true;
}
