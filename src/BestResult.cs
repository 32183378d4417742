using System;

/// <summary>
/// Wrapper matching a response where the result is nested under data.
/// </summary>
[Serializable]
public class BestResult
{
    /// <summary>
    /// This is null if the body has no data key.
    /// </summary>
    public Data data;
}

/// <summary>
/// This uses ints for calories, time, speed, power and pwr, where ResultGame uses floats, so
/// fractional JSON values may fail to read into these fields.
/// </summary>
[Serializable]
public class Data
{
    /// <summary>
    /// ユーザーのリザルトID
    /// </summary>
    public int id;

    /// <summary>
    /// ユーザーID
    /// </summary>
    public int userId;
    
    /// <summary>
    /// コースID
    /// </summary>
    public int courseId;

    /// <summary>
    /// 燃やされったカロリー
    /// </summary>
    public int calories;

    /// <summary>
    /// 走行距離
    /// </summary>
    public float mileages;

    /// <summary>
    /// 相対的な時刻
    /// </summary>
    public int time;

    /// <summary>
    /// 最大速度
    /// </summary>
    public int[] speed;

    /// <summary>
    /// 最大力
    /// </summary>
    public int[] power;

    /// <summary>
    /// 最大ケデンス
    /// </summary>
    public float[] cadence;

    /// <summary>
    /// 最大の心拍数
    /// </summary>
    public float[] heartRate;

    /// <summary>
    /// 最大の乳酸活性化
    /// </summary>
    public float[] lacticAcid;

    /// <summary>
    /// 一度に生成する最大力
    /// </summary>
    public float powerMax;

    /// <summary>
    /// 一時に出す最大速度
    /// </summary>
    public float speedMax;

    /// <summary>
    /// ユーザーランキング
    /// </summary>
    public int ranking;

    /// <summary>
    /// ゲーム中に最も速く（Watts/Kg）
    /// </summary>
    public int pwr;

    /// <summary>
    /// These are nullable, so a missing or null item stays null instead of becoming 0.
    /// </summary>
    public int? itemNumber;

    public int? item1Id;

    public int? item2Id;

    public int? item3Id;

    /// <summary>
    /// 作成日
    /// </summary>
    public string createdAt;
}
