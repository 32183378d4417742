using System;

/// <summary>
/// A player's challenge status. success tells whether the player met the target time.
/// </summary>
[Serializable]
public class ChallengeDto
{
    /// <summary>
    /// 受信チャット
    /// </summary>
    public int id;

    /// <summary>
    /// プレイヤー
    /// </summary>
    public string name;

    /// <summary>
    /// ゲーム終了時の時刻
    /// </summary>
    public int endTime;

    /// <summary>
    /// 最新データ
    /// </summary>
    public int current;

    /// <summary>
    /// プレイヤーが提示した時刻をプレイします（合格/不合格）
    /// </summary>
    public bool success;
}
