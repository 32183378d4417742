using Newtonsoft.Json;

/// <summary>距離計算用地点情報リスト</summary>
public class ListPlace
{
    /// <summary>地点情報合計数</summary>
    public int total;

    /// <summary>距離計算用地点情報リスト</summary>
    public PlaceInCourse[] data;
}

/// <summary>コースの地点情報</summary>
public class PlaceInCourse
{
    /// <summary>地点情報ID</summary>
    public int id;

    /// <summary>コースID</summary>
    public int courseId;

    /// <summary>地点名</summary>
    public string name;

    /// <summary>地点の説明</summary>
    public string description;

    /// <summary>標高</summary>
    public string altitude;

    /// <summary>地点経度</summary>
    public string longitude;

    /// <summary>地点緯度</summary>
    public string latitude;

    /// <summary>地点の動画視聴時間</summary>
    public int videoTime;

    /// <summary>地点との距離</summary>
    public string distance;
}
