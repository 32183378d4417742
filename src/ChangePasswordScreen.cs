/*
 * Validates a password change entered in three fields and, once every check passes, sends it to
 * the server and reports the result in a popup. ChangePassword runs its checks in a fixed order:
 * all fields filled, new matches the confirmation, new meets the format rule, and new differs from
 * current. The first check that fails shows its message and stops. Each toggle button switches its
 * parent InputField between masked and plain text. Enabling re-masks every field and disabling
 * clears every field, so each opening starts blank and hidden.
 */
using System;
using System.Text.RegularExpressions;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class ChangePasswordScreen:MonoBehaviour
{
    [SerializeField] private InputField inputCurrentPassword;
    [SerializeField] private InputField inputNewPassword;
    [SerializeField] private InputField inputConfirmPassword;
    [SerializeField] private Button btnBack;
    [SerializeField] private Button btnChange;
    [SerializeField] private Button[] btnToggleHidePassword;
    [SerializeField] private Sprite Show;
    [SerializeField] private Sprite Hide;

    void Start()
    {
        btnBack.onClick.AddListener(OnBackClick);
        btnChange.onClick.AddListener(ChangePassword);
        foreach (var item in btnToggleHidePassword)
        {
            var btn = item;
            item.onClick.AddListener(() =>
            {
                ToggleHideShowBtn(btn.gameObject);
            });
        }
    }

    private void OnEnable()
    {
        inputCurrentPassword.contentType = InputField.ContentType.Password;
        inputNewPassword.contentType = InputField.ContentType.Password;
        inputConfirmPassword.contentType = InputField.ContentType.Password;
        foreach (var item in btnToggleHidePassword)
        {
            // Each toggle button's first child must hold an Image; it gets the hide icon to match
            // the freshly masked field.
            item.transform.GetChild(0).GetComponent<Image>().sprite = Hide;
        }
    }

    private void ToggleHideShowBtn(GameObject btn)
    {
        // The button must sit directly under its InputField, which is found through the parent
        // transform.
        var curInputField = btn.transform.parent.GetComponent<InputField>();
        var curSpriteBtn = btn.transform.GetChild(0).GetComponent<Image>();
        if (curInputField.contentType == InputField.ContentType.Password)
        {
            curInputField.contentType = InputField.ContentType.Standard;
            curSpriteBtn.sprite = Show;
        }
        else
        {
            curInputField.contentType = InputField.ContentType.Password;
            curSpriteBtn.sprite = Hide;
        }
        // Redraws the label now, so the new content type shows without waiting for the next edit.
        curInputField.ForceLabelUpdate();
    }

    private void OnBackClick()
    {
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        inputCurrentPassword.text = String.Empty;
        inputNewPassword.text = String.Empty;
        inputConfirmPassword.text = String.Empty;
    }

    private void ChangePassword()
    {
        if (!CheckField())
        {
            UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE)
                .SetTitle("パスコード変更");
            return;
        }
        if (!CheckInput())
        {
            UIPopupManager.CreatePopup<UIPopupBase>("新しいパスワードと確認用新しいパスワードは一致しません。")
                .SetTitle("パスコード変更");
            return;
        }
        if (!ValidatePassword())
        {
            UIPopupManager.CreatePopup<UIPopupBase>
                    ("8文字以上16文字以内で、文字の種類(大文字、小文字、数字、記号)を3種類以上含めてください。")
                .SetTitle("パスコード変更");
            return;
        }
        if (!CheckOldPassword())
        {
            UIPopupManager.CreatePopup<UIPopupBase>("新しいパスワードを既存のパスワードと同じにすることはできません。")
                .SetTitle("パスコード変更");
            return;
        }

        // Forget starts the request without awaiting it, so the click handler returns at once.
        OnChangeClick().Forget();
    }

    protected virtual async UniTask OnChangeClick()
    {
        // Awaits the server reply, and its true or false picks the popup. The screen hides either
        // way, which through OnDisable clears all three fields.
        if (await Networking.Api.Auth.ChangePassword(new PostChangePasswordRequest.PostObject()
            {
                Password = inputCurrentPassword.text,
                NewPassword = inputNewPassword.text,
                ConfirmNewPassword = inputConfirmPassword.text
            }))
        {
            UIPopupManager.CreatePopup<UIPopupBase>("パスコードを変更に成功しました。")
                .SetTitle("パスコード変更");
        }
        else
        {
            UIPopupManager.CreatePopup<UIPopupBase>("パスコードを変更に失敗しました。")
                .SetTitle("パスコード変更");
        }
        this.gameObject.SetActive(false);
    }

    private bool CheckInput()
    {
        if (string.Compare(inputNewPassword.text, inputConfirmPassword.text) != 0)
        {
            return false;
        }
        return true;
    }

    private bool CheckField()
    {
        // Only a truly empty string fails here; a field of spaces passes and is left to the later
        // checks.
        if (inputCurrentPassword.text == "" || inputNewPassword.text == "" || inputConfirmPassword.text == "")
        {
            return false;
        }
        return true;
    }

    private bool CheckOldPassword()
    {
        if (string.Compare(inputNewPassword.text,inputCurrentPassword.text) == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Requires at least one lowercase letter, one uppercase letter, one digit and one of the
    /// listed symbols, with 8 to 16 characters in total. "Abcdef1!" passes; "abcdef1!" fails for
    /// lack of an uppercase letter.
    /// </summary>
    private Regex passwordFormat = new Regex(@"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*?[#?!@$%^&*-]).{8,16}$");

    private bool ValidatePassword()
    {
        return passwordFormat.IsMatch(inputNewPassword.text);
    }
}
