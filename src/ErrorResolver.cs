/*
 * Turns server errors from the networking layer into one modal popup at a time that sends the
 * player back to the title scene. The constructor subscribes to a static error event; each message
 * is trimmed and wrapped, matched against an ordered chain of cases, and its code is then recorded
 * in listErrorCode and CurrentErrorCode. A nonzero CurrentErrorCode blocks further popups until a
 * popup's OK handler resets it. CallError is a separate static path with its own flag.
 */
using System;
using System.Collections.Generic;
using WELVOVEX;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ErrorResolver
{
    private const string USER_NOT_EXITS = "このユーザは存在しません。";
    private const string USER_FAIL_PASS = "ユーザ名またはパスワードは正しくありません。";
    private static bool noInternet;
    /// <summary>
    /// Each recorded error appends its code; each popup's OK handler removes the last entry.
    /// </summary>
    public List<int> listErrorCode = new List<int>();
    public int CurrentErrorCode { get; set; }

    public ErrorResolver()
    {
        // Subscribes to a static event, so every instance constructed receives each error raised
        // through it.
        Networking.RequestBase<object, object>.OnServerError += OnServerError;
    }

    private void OnServerError(int code, string message)
    {
        Debug.Log("Code error : " + code + " " + message);
        var tempMess = message;
        // For messages containing HTTP, everything up to and including the first space is dropped,
        // so "HTTP/1.1 500 Internal Server Error" becomes "500 Internal Server Error". With no
        // space, index is -1 and the whole message is kept.
        var index = message.IndexOf(" ", StringComparison.Ordinal);
        message = message.Contains("HTTP")
            ? message.Substring(index + 1, message.Length - index - 1)
            : message;
        message = "「エラーコード：" + message + "」";
        // The connection case is matched on the untouched original text, because message has
        // already been wrapped by this point. Branch order matters: 503 and 401 with Unauthorized
        // are tested before the general 5xx and 4xx cases, which use integer division, so code /
        // 100 == 5 holds for 500 to 599.
        if (tempMess == "Cannot connect to destination host" && !message.Contains("JsonConvert") &&
            CurrentErrorCode == 0)
        {
            UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK",
                    "サーバーにアクセスできません。\n" + "しばらく時間をおいてからアクセスしてください。",
                    () =>
                    {
                        // Dismissal drops the most recent code, reloads the title scene and clears
                        // CurrentErrorCode so the next error can open a popup again.
                        listErrorCode.RemoveAt(listErrorCode.Count - 1);
                        SceneManager.LoadScene("TitleScene");
                        CurrentErrorCode = 0;
                    })
                .SetTitle("サーバーエラー");
        }
        else if (code == 401 && message.Contains("Unauthorized") && !message.Contains("JsonConvert") &&
                 CurrentErrorCode == 0)
        {
            UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK",
                    "別の端末でログインされました。タイトル画面に戻ります。",
                    () =>
                    {
                        // The code stays 401 until the reloaded title has read it (StartScreen.Start).
                        listErrorCode.RemoveAt(listErrorCode.Count - 1);
                        SceneManager.LoadScene("TitleScene");
                    })
                .SetTitle("エラー");
        }
        else if (code == 503 && !message.Contains("JsonConvert") &&
                 CurrentErrorCode == 0)
        {
            UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK",
                    "メンテナンス中です。\nしばらく時間をおいてからアクセスしてください。" + "\n"
                    + "タイトル画面に戻ります。" + "\n" + message,
                    () =>
                    {
                        listErrorCode.RemoveAt(listErrorCode.Count - 1);
                        SceneManager.LoadScene("TitleScene");
                        CurrentErrorCode = 0;
                    })
                .SetTitle("メンテナンス");
        }
        else if (code / 100 == 5 && !message.Contains("JsonConvert") &&
                 CurrentErrorCode == 0)
        {
            UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK",
                    "サーバーエラーが発生しました。\nしばらく時間をおいてからアクセスしてください。" + "\n" + message,
                    () =>
                    {
                        listErrorCode.RemoveAt(listErrorCode.Count - 1);
                        SceneManager.LoadScene("TitleScene");
                        CurrentErrorCode = 0;
                    })
                .SetTitle("サーバーエラー");
        }
        else if (code / 100 == 4 && !message.Contains("JsonConvert") &&
                 CurrentErrorCode == 0 &&
                 !message.Contains(USER_NOT_EXITS) && !message.Contains(USER_FAIL_PASS))
        {
            Debug.LogError(message);
            UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK",
                    "エラーが発生しました。再度お試しください。" + "\n" + message,
                    () =>
                    {
                        listErrorCode.RemoveAt(listErrorCode.Count - 1);
                        SceneManager.LoadScene("TitleScene");
                        CurrentErrorCode = 0;
                    })
                .SetTitle("エラー");
        }
        else if (code == 0 && CurrentErrorCode == 0)
        {
            // Code 0 whose message is not the connection text still gets the generic server-error
            // popup.
            UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK",
                    "サーバーエラーが発生しました。\nしばらく時間をおいてからアクセスしてください。",
                    () =>
                    {
                        listErrorCode.RemoveAt(listErrorCode.Count - 1);
                        SceneManager.LoadScene("TitleScene");
                        CurrentErrorCode = 0;
                    })
                .SetTitle("サーバーエラー");
        }

        // JSON deserialization errors and the sign-in's own failures (LoginScreen shows those) are
        // neither shown nor recorded. Every other error records its code; a connection error's 0 as -1, so
        // that it closes the guard too.
        if (message.Contains("JsonConvert") || message.Contains(USER_NOT_EXITS) || message.Contains(USER_FAIL_PASS)) return;
        CurrentErrorCode = code == 0 ? -1 : code;
        // Recording is not guarded, so an error arriving while a popup is open still overwrites
        // CurrentErrorCode and adds an entry.
        listErrorCode.Add(CurrentErrorCode);
    }

    public static void CallError(string title, string mess)
    {
        // The noInternet flag allows only one CallError popup at a time; it is cleared after OK,
        // once the title scene load has been requested, and is independent of CurrentErrorCode.
        if (noInternet) return;
        noInternet = true;
        UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", mess, () =>
        {
            SceneManager.LoadScene("TitleScene");
            noInternet = false;
        }).SetTitle(title);
    }
}
