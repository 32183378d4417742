/// <summary>
/// One mail entry. Status is 0 for unopened and 1 for opened, and pointNumber is how many of the
/// point item are attached.
/// </summary>
public class Mail {
    /// <summary>
    /// ユーザーのメールリストのID
    /// </summary>
    public int id;

    /// <summary>
    /// ユーザーID
    /// </summary>
    public int userId;

    /// <summary>
    /// メールのID
    /// </summary>
    public int mailId;

    /// <summary>
    /// 送信者
    /// </summary>
    public string senderName;

    /// <summary>
    /// 送信者のアイコンのID
    /// </summary>
    public int senderIconId;

    /// <summary>
    /// タイトル
    /// </summary>
    public string title;

    /// <summary>
    /// 内容
    /// </summary>
    public string content;

    /// <summary>
    /// 開封済み未開封ステータス（0そのメールを開封しなかった状態、1つのメールを開封し）
    /// </summary>
    public int status;

    /// <summary>
    /// 受信時間
    /// </summary>
    public string emailDate;

    /// <summary>
    /// アイテムポイント
    /// </summary>
    public int point;

    /// <summary>
    /// 個数値を受け取る
    /// </summary>
    public int pointNumber;

    /// <summary>
    /// 受取状態（0固定）
    /// </summary>
    public int pointReceiptStatus;
}
