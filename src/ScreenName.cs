/// <summary>
/// Holds Japanese display names for screens as static strings, so unlike constants they can be
/// reassigned at runtime.
/// </summary>
public class ScreenName
{
    public static string ACCEPT_FRIEND = "フレンド申請受信箱";
    public static string REQUEST_FRIEND = "フレンド申請送信箱";
    public static string HOME = "ホーム";
    public static string MAIL = "メールボックス";
    public static string CONNECT_DEVICE = "トレーナー接続";
    public static string MAP_FREE_RIDE = "コース選択";
    public static string MAP_RACE = "レース選択";
    public static string MAP_EVENT = "イベント選択";
    public static string MAP_TRAINNING = "トレーニングコース選択";
}
