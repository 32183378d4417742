/// <summary>
/// Collects Japanese UI messages and string.Format patterns for files under a root folder. The
/// static, non-const fields can be changed at runtime.
/// </summary>
public class StringManager
{
    /// <summary>
    /// Storage key name, not a version value.
    /// </summary>
    public const string VERSION_KEY = "version";

    // Value for confirm Success or Cancel
    public const string MESSEGE_QUIT = "ゲームを終了します。よろしいですか？";
    public const string TITLE_QUIT = "ゲーム終了";
    public const string TITLE_ERROR_NAME = "ニックネーム入力";
    public const string MSG_ERROR_NAME = "16文字までに入力してください。";
    public const string TITLE_BLE_OFF = "接続状態(ON/OFF)を確認";
    public const string MSG_BLE_OFF = "BluetoothをONにしてください";
    public static string TITLE_LOGIN_FAIL = "ログインに失敗しました!";
    public static string TITLE_REGISTER_SUCCESS = "登録に成功しました。";
    public static string TITLE_REGISTER_FAIL = "登録に失敗しました";
    public static string TITLE_RESET_PASSWORD = "パスワード変更";

    public static string EMAIL_NOT_MATCH = "メールアドレスと確認用メールアドレスは一致しません。";
    public static string PASSWORD_NOT_MATCH = "パスワードと確認用パスワード一致しません。";
    public static string MISSING_VALUE = "すべてのフィールドに入力してください。";
    public static string TOKEN_VERIFY_FAIL = "認証コードは無効です。";
    public static string PASSWORD_INVALID_FORMAT = "8文字以上16文字以内で、文字の種類(大文字、小文字、数字、記号)を3種類以上含めてください。";
    public static string REGISTER_SUCCESS = "登録に成功しました！";

    // Message Box
    public const string SCAN_EMPTY_DEVICE = "デバイスは検出されませんでした。";

    public const string SCAN_EMPTY_DEVICE_TITLE = "デバイス設定";

    // Live
    public const string PAYMENT_ERROR = "エラーが発生し、課金できませんでした。";


    public const string PAYMENT_TITLE = "お支払い確認";
    public const string NO_INTERNET = "インターネットに接続できません。\n接続状況をご確認ください。";
    public const string ACCESS_SERVER = "サーバーにアクセスできません。\nしばらく時間をおいてからアクセスしてください。";
    public const string LOGIN_ANOTHER = "別の端末でログインされました。タイトル画面に戻ります。";


    public static string DOWNLOAD_FAIL = "ダウンロードに失敗しました。";
    public static string DOWNLOAD_SUCCESS = "ダウンロード完了";
    public static string DOWNLOADING = "ダウンロード中….";
    public static string DOWNLOAD = "ダウンロード";
    public static string CANCEL_DOWNLOAD = "キャンセル";
    public static string SUCCESS = "完了";

    public static string INSPECTING = "を見学中";

    /// <summary>
    /// {0} is filled by string.Format with the value to show.
    /// </summary>
    public static string RESULT_BEST_RUN_TIME = "自分ベスト: {0}";
    public static string RESULT_RUN_TIME = "タイム: {0}";
    public static string RESULT_DISTANCE = "走行距離: {0}";
    public static string RESULT_CALORIES = "カロリー: {0}";

    /// <summary>
    /// {0} is the root folder; SoundManager passes Application.persistentDataPath to the music
    /// patterns.
    /// </summary>
    public static string VIDEO_DATA_PATH = "{0}/Courses/Datas/{1}.json";
    public static string VIDEO_PATH = "{0}/Courses/Videos/{1}.mp4";
    public static string IMAGE_360_PATH = "{0}/Courses/Image360/{1}/{2}.png";
    /// <summary>
    /// {1} is the admin sound id, so id 12 maps to "&lt;root&gt;/Music/12.mp3".
    /// </summary>
    public static string MUSIC_PATH = "{0}/Music/{1}.mp3";
    public static string MUSIC_PAR_PATH = "{0}/Music";
}
