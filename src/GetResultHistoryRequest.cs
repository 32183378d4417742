/*
 * Fetches the result history list from "api/course-player/history" with an empty PostObject. The
 * body must be a JSON array, which is parsed into ResultGame entries stored in
 * ResponceObject.results.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

/// <summary>
/// 結果画面からの結果リストを取得する
/// </summary>
[Path("api/course-player/history")]
public class GetResultHistoryRequest : RequestBase<GetResultHistoryRequest.PostObject, GetResultHistoryRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject
    {
        results = JsonConvert.DeserializeObject<ResultGame[]>(Data)
    };

    [Serializable]
    public class PostObject { }

    [Serializable]
    public class ResponceObject
    {
        /// <summary>結果リスト</summary>
        public ResultGame[] results;
    }
}
