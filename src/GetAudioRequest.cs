/*
 * An authorized request for the app's music list, which parses the response text as a JSON array
 * of SoundAdmin entries.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/music/app/all")]
public class GetAudioRequest : RequestBase<GetAudioRequest.PostObject, GetAudioRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    /// <summary>
    /// Each read builds a new response object and parses Data again.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            return new ResponceObject()
            {
                sounds = JsonConvert.DeserializeObject<SoundAdmin[]>(Data),
            };
        }
    }

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public SoundAdmin[] sounds;
    }
}
