/*
 * Shows a clickable warning button for one course-setting error and, when it is clicked, hides the
 * button and opens an error popup whose message matches the error kind. Another component sets
 * WarningType and calls ShowWarningBox or DisableWarningBox to toggle the button. Start must run
 * before clicks reach the handler. Each popup helper creates a UIPopupBase through UIPopupManager
 * with a fixed message and the same title.
 */
using UnityEngine;
using UnityEngine.UI;

public class SRCourseSettingWarning : MonoBehaviour
{
    [SerializeField] private Button warningBox;

    /// <summary>
    /// Read only at click time, so changing it after ShowWarningBox still changes which popup
    /// appears.
    /// </summary>
    public ErrorType WarningType;

    private void Start()
    {
        // Unity calls Start once per component, so the handler is registered a single time.
        warningBox.onClick.AddListener(WarningBoxClick);
    }

    public void ShowWarningBox()
    {
        warningBox.gameObject.SetActive(true);
    }

    public void DisableWarningBox()
    {
        warningBox.gameObject.SetActive(false);
    }

    private void WarningBoxClick()
    {
        // Hiding first means each click consumes the warning; ShowWarningBox must be called again
        // for the button to reappear.
        warningBox.gameObject.SetActive(false);
        // An ErrorType value with no case here only hides the button and shows no popup.
        switch (WarningType)
        {
            case ErrorType.StringLength:
                StringLengthWarningPopup();
                break;
            case ErrorType.StringEmpty:
                StringEmptyWarningPopup();
                break;
            case ErrorType.ThumbnailWarning:
                ThumbnailWarningPopup();
                break;
            case ErrorType.ThumbnailFileSize:
                ThumbnailSizeWarningPopup();
                break;
            case ErrorType.StartDateWarning:
                StartDateWarningPopup();
                break;
            case ErrorType.StartTimeWarning:
                StartTimeWarningPopup();
                break;
            case ErrorType.MaxParticipant:
                MaxParticipantWarningPopup();
                break;
            case ErrorType.MinParticipant:
                MinParticipantWarningPopup();
                break;
            case ErrorType.MinOverMax:
                MinOverMaxWarningPopup();
                break;
            case ErrorType.NegativePoint:
                NegativeValueWarning();
                break;
            case ErrorType.TimeFormat:
                TimeLimitValueWarning();
                break;
            case ErrorType.TimeLimitConfig:
                TimeLimitConfigWarning();
                break;
        }
    }

    private void StringLengthWarningPopup()
    {
        // The limits stated in these messages, such as 255 characters, are not checked here; this
        // class only reports them.
        var popup = UIPopupManager.CreatePopup<UIPopupBase>("255文字を超えて入力しないでください。");
        popup.SetTitle("エラー");
    }
    private void StringEmptyWarningPopup()
    {
        // Unlike the other helpers, this message comes from StringManager rather than a literal.
        var popup = UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE);
        popup.SetTitle("エラー");
    }
    private void ThumbnailWarningPopup()
    {
        var popup = UIPopupManager.CreatePopup<UIPopupBase>("画像のフォーマットが対応していません。");
        popup.SetTitle("エラー");
    }
    private void ThumbnailSizeWarningPopup()
    {
        var popup = UIPopupManager.CreatePopup<UIPopupBase>("5MB未満のファイルしかアップロードできません。");
        popup.SetTitle("エラー");
    }
    private void StartDateWarningPopup()
    {
        var popup = UIPopupManager.CreatePopup<UIPopupBase>("シェアライドを作成するのは最大でも1か月前までです。");
        popup.SetTitle("エラー");
    }
    private void StartTimeWarningPopup()
    {
        var popup = UIPopupManager.CreatePopup<UIPopupBase>("開催時間は現在時刻の5分後以降に設定してください。");
        popup.SetTitle("エラー");
    }
    private void MaxParticipantWarningPopup()
    {
        var popup = UIPopupManager.CreatePopup<UIPopupBase>("参加上限人数は20人まで設定ください。");
        popup.SetTitle("エラー");
    }
    private void MinParticipantWarningPopup()
    {
        var popup = UIPopupManager.CreatePopup<UIPopupBase>("最低参加人数は2人から設定ください。");
        popup.SetTitle("エラー");
    }
    private void MinOverMaxWarningPopup()
    {
        var popup = UIPopupManager.CreatePopup<UIPopupBase>("最低参加人数は最大参加人数より小さい値を入力してください。");
        popup.SetTitle("エラー");
    }
    private void NegativeValueWarning()
    {
        var popup = UIPopupManager.CreatePopup<UIPopupBase>("スコア設定に誤りがあります。");
        popup.SetTitle("エラー");
    }

    private void TimeLimitValueWarning()
    {
        var popup = UIPopupManager.CreatePopup<UIPopupBase>("目標タイム設定に誤りがあります。");
        popup.SetTitle("エラー");
    }

    private void TimeLimitConfigWarning()
    {
        // The message asks for the target time and its score to be entered together, matching the
        // TimeLimitConfig case.
        var popup = UIPopupManager.CreatePopup<UIPopupBase>("目標タイムと目標タイムスコアを両方に入力してください。");
        popup.SetTitle("エラー");
    }
}
