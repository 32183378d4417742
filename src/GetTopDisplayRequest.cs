/*
 * Fetches top-screen image entries from "api/images/top/display" as a JSON array of TopImageInfo.
 * IsAuthorize is false, the only override in these requests that returns false.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/images/top/display")]
public class GetTopDisplayRequest : RequestBase<GetTopDisplayRequest.PostObject, GetTopDisplayRequest.ResponceObject>
{
    public override bool IsAuthorize => false;
    public override ResponceObject DeserializeDataToResponseObject => new ResponceObject { imageInfos = JsonConvert.DeserializeObject<TopImageInfo[]>(Data) };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public TopImageInfo[] imageInfos;
    }
}

/// <summary>
/// startTime and endTime stay as raw strings, so any comparison against the current time has to
/// parse them first. musicId is an int array that can list several ids, and a missing key leaves it
/// null.
/// </summary>
public class TopImageInfo
{
    /// <summary>トップ画像ID</summary>
    public int id;

    /// <summary>トップ画像の名前</summary>
    public string name;

    /// <summary>TOP画像リリースタイトル</summary>
    public string titleName;

    /// <summary>TOP画像リリースタイトルのURL</summary>
    public string titleUrl;

    /// <summary>TOP画像の名前</summary>
    public string topName;

    /// <summary>トップ画像のURL</summary>
    public string topUrl;

    /// <summary>トップ画像の表示開始時間</summary>
    public string startTime;

    /// <summary>表示終了時間</summary>
    public string endTime;

    /// <summary>BGMID情報</summary>
    public int[] musicId;

}
