/*
 * Fetches the best result from "api/course-player/best-result". The empty PostObject sends no
 * fields, and the response body is parsed as a single BestResult object that is wrapped in
 * ResponceObject.result.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

/// <summary>
/// ベスト結果を取得する
/// </summary>
[Path("api/course-player/best-result")]
public class GetBestResult : RequestBase<GetBestResult.PostObject, GetBestResult.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        result = JsonConvert.DeserializeObject<BestResult>(Data)
    };

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        /// <summary>ベスト結果</summary>
        public BestResult result;
    }
}
