using System;

/// <summary>
/// One chat log entry from an announcer to the player.
/// </summary>
[Serializable]
public class Likechat {
    /// <summary>
    /// ユーザーとアナウンサーのチャットのログID
    /// </summary>
    public int id;

    /// <summary>
    /// アナウンサーID
    /// </summary>
    public int announcerId;

    /// <summary>
    /// アナウンサーの名前
    /// </summary>
    public string announcerName;

    /// <summary>
    /// メッージID
    /// </summary>
    public int messageId;

    /// <summary>
    /// チャットの内容
    /// </summary>
    public string messageText;

    /// <summary>
    /// チャットの送信者
    /// </summary>
    public string sender;

    /// <summary>
    /// 送信時間
    /// </summary>
    public string sendDate;
}

/// <summary>
/// Image and text shown as a cut-in.
/// </summary>
[Serializable]
public class CutIn {
    /// <summary>
    /// 画像
    /// </summary>
    public string image;

    /// <summary>
    /// 内容
    /// </summary>
    public string msg;
}
