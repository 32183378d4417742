using System;

/// <summary>
/// One ride result. speed, power, cadence, heartRate and lacticAcid are series arrays, while
/// powerMax and speedMax are single peak values. pwr is watts per kilogram; for example, 300 W from
/// a 75 kg rider gives 4.
/// </summary>
[Serializable]
public class ResultGame : BaseData {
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
    public float calories;

    /// <summary>
    /// 走行距離
    /// </summary>
    public float mileages;

    /// <summary>
    /// 相対的な時刻
    /// </summary>
    public float time;

    /// <summary>
    /// 最大速度
    /// </summary>
    public float[] speed;

    /// <summary>
    /// 最大力
    /// </summary>
    public float[] power;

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
    /// ゲーム中に最も速く（Watts/Kg）
    /// </summary>
    public float pwr;

    /// <summary>
    /// ベストゲーム記録
    /// </summary>
    public int bestTime;

    /// <summary>
    /// ユーザーランキング
    /// </summary>
    public int ranking;

    /// <summary>
    /// 勝利ポイント
    /// </summary>
    public int point;

    /// <summary>
    /// プラテンランク
    /// </summary>
    public string rank;

    /// <summary>
    /// ユーザーはランクアップしましたか？
    /// </summary>
    public bool isUpRank;

    /// <summary>
    /// 作成日
    /// </summary>
    public string createdAt;

    /// <summary>
    /// コース
    /// </summary>
    public Course course;

    /// <summary>
    /// アバターID
    /// </summary>
    public int avatarId;

    /// <summary>
    /// バイクID
    /// </summary>
    public int bicycleId;

    /// <summary>
    /// FFFFFF
    /// </summary>
    public string bicycleFrameColor;

    /// <summary>
    /// ユーザーネーム
    /// </summary>
    public string playerName;

    /// <summary>
    /// アイコンID
    /// </summary>
    public int iconId;

    /// <summary>
    /// アイコンURL
    /// </summary>
    public string iconUrl;

}
