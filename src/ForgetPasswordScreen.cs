/*
 * Walks the user through a password reset in four panels: enter the email, enter the emailed
 * token, enter a new password, then a success panel. A single button, routed through
 * onClickRequest, checks the current panel's input and starts the matching server call. Each
 * successful call hides the current panel and shows the next one. RunRequest blocks further clicks
 * while a call is pending. After the password change, the screen waits two seconds and signs in
 * with the recovery email and the new password.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using static Networking.Api;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

#endregion

public class ForgetPasswordScreen : MonoBehaviour
{
  /// <summary>
  /// Positions in listPanel; currentPanel is compared against these values, so the serialized list
  /// must follow this order.
  /// </summary>
  private enum panelIndex
  {
    panel_0,
    panel_1,
    panel_2,
    panel_3
  }

  [SerializeField] private List<GameObject> listPanel;
  [SerializeField] private Button btnBackToLogin;
  [SerializeField] private Button SendRequest;
  [SerializeField] private GameObject loading;

  private string RecoveryMail;
  private string NewPassword;
  private string ValidToken;
  /// <summary>
  /// Index of the visible panel; it only grows, by one per successful step.
  /// </summary>
  private int currentPanel = 0;
  private bool isRequesting;

  private void Start()
  {
    btnBackToLogin.onClick.AddListener(onClickBackToLogin);
    SendRequest.onClick.AddListener(onClickRequest);
  }

  private void onClickBackToLogin()
  {
    // Going back to login reloads the active scene, which discards all reset progress.
    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
  }

  /// <summary>
  /// Connects to the world room, then signs in through the scene's LoginScreen with the stored
  /// recovery email and new password.
  /// </summary>
  private void AutoLogin()
  {
    loading.SetActive(true);
    RoomManager.QuickConnect("WORLDROOM", null, Room.WORLD_ROOM);
    FindObjectOfType<LoginScreen>().SendLogin(RecoveryMail, NewPassword).Forget();
  }

  protected virtual async UniTask RequestMail(string email)
  {
    // On success the email is kept for the token and login steps; on failure the user stays on
    // panel 0 and sees a popup.
    if (await Auth.SendEmailResetPW(new PostResetPassword.PostObject { Email = email }))
    {
      listPanel[currentPanel].SetActive(false);
      currentPanel++;
      listPanel[currentPanel].SetActive(true);
      RecoveryMail = email;
    }
    else
    {
      UIPopupManager.CreatePopup<UIPopupBase>("入力されたメールアドレスは正しくないか存在しません", null)
        .SetTitle(StringManager.TITLE_RESET_PASSWORD);
    }
  }

  protected virtual async UniTask VerifyToken(string token, string email)
  {
    // On success the token is kept for ChangePassword, the panel 2 component receives the recovery
    // email, and the request button's label changes for the password step.
    if (await Auth.VerifyResetPassword(token, email))
    {
      listPanel[currentPanel].SetActive(false);
      currentPanel++;
      listPanel[currentPanel].SetActive(true);
      ValidToken = token;
      listPanel[(int) panelIndex.panel_2].GetComponent<PW_GetPassword>().SetMailValue(RecoveryMail);
      SendRequest.GetComponentInChildren<Text>().text = "再発行";
    }
    else
    {
      UIPopupManager.CreatePopup<UIPopupBase>(StringManager.TOKEN_VERIFY_FAIL, null)
        .SetTitle(StringManager.TITLE_RESET_PASSWORD);
    }
  }

  protected virtual async UniTask ChangePassword(string password)
  {
    PutResetPassword.PostObject newPass = new PutResetPassword.PostObject();
    newPass.NewPassword = password;
    // The reset uses the token kept by VerifyToken. On success the new password is stored, the
    // back and request buttons are hidden, and the delayed auto login starts.
    if (await Auth.ResetPassword(newPass, ValidToken))
    {
      listPanel[currentPanel].SetActive(false);
      currentPanel++;
      listPanel[currentPanel].SetActive(true);
      NewPassword = password;
      btnBackToLogin.gameObject.SetActive(false);
      SendRequest.gameObject.SetActive(false);
      StartCoroutine(SuccessLogin());
    }
    else
    {
      UIPopupManager.CreatePopup<UIPopupBase>("新しいパスワードを既存のパスワードと同じにすることはできません。", null)
        .SetTitle(StringManager.TITLE_RESET_PASSWORD);
    }
  }

  /// <summary>
  /// Decodes the middle, dot-separated segment of a JSON Web Token and compares its email claim
  /// with mail. A token without two dots returns false: with a single dot at position 5, endFind is
  /// -1 and the computed length is negative.
  /// </summary>
  public static bool checkMailInToken(string EncodedData, string mail)
  {
    var startFind = EncodedData.IndexOf(".", System.StringComparison.Ordinal);
    var endFind = EncodedData.IndexOf('.', EncodedData.IndexOf('.') + 1);

    if (endFind - startFind - 1 < 0) return false;

    var base64data = EncodedData.Substring(startFind + 1, endFind - startFind - 1);
    // Turns base64url into standard base64 and restores the padding: a 22-character segment (22 %
    // 4 == 2) gets "==" to reach 24, and a length divisible by 4 gets none.
    base64data = base64data.Replace('_', '/').Replace('-', '+');
    switch (base64data.Length % 4)
    {
      case 2:
        base64data += "==";
        break;
      case 3:
        base64data += "=";
        break;
    }

    Debug.Log(base64data);

    var dataByte = Convert.FromBase64String(base64data);
    var res = System.Text.Encoding.UTF8.GetString(dataByte);
    Debug.Log($"res: {res}");
    var info = JsonConvert.DeserializeObject<decodedData>(res);
    // Returns true only when string.Compare reports the decoded email and mail as equal.
    if (string.Compare(info.email, mail) == 0)
      return true;

    return false;
  }

  IEnumerator SuccessLogin()
  {
    yield return new WaitForSeconds(2);
    AutoLogin();
  }

  /// <summary>
  /// Sets isRequesting while the call is awaited; the finally block clears it even when the call
  /// throws, so a failed request doesn't leave the button locked.
  /// </summary>
  private async UniTask RunRequest(UniTask request)
  {
    isRequesting = true;
    try
    {
      await request;
    }
    finally
    {
      isRequesting = false;
    }
  }

  private void onClickRequest()
  {
    // Ignores clicks while a previous request is still running.
    if (isRequesting) return;
    if (currentPanel == (int)panelIndex.panel_0)
    {
      PW_Getmail obj = listPanel[(int)panelIndex.panel_0].GetComponent<PW_Getmail>();
      if (!obj.CheckField())
      {
        UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, null)
          .SetTitle(StringManager.TITLE_RESET_PASSWORD);
        return;
      }

      if (!obj.CheckMailFormat())
      {
        UIPopupManager.CreatePopup<UIPopupBase>("メールアドレスの形式が正しくありません", null)
          .SetTitle(StringManager.TITLE_RESET_PASSWORD);
        return;
      }

      RunRequest(RequestMail(obj.GetMail())).Forget();
    }
    else if (currentPanel == (int)panelIndex.panel_1)
    {
      PW_Getmail obj = listPanel[(int)panelIndex.panel_1].GetComponent<PW_Getmail>();
      if (!obj.CheckField())
      {
        UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, null)
          .SetTitle(StringManager.TITLE_RESET_PASSWORD);
        return;
      }



      // The value read from panel 1 through GetMail is sent as the token, together with the
      // URL-encoded recovery email.
      RunRequest(VerifyToken(obj.GetMail(), WebUtility.UrlEncode(RecoveryMail))).Forget();
    }
    else if (currentPanel == (int)panelIndex.panel_2)
    {
      PW_GetPassword obj = listPanel[(int)panelIndex.panel_2].GetComponent<PW_GetPassword>();
      if (!obj.CheckField())
      {
        UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, null)
          .SetTitle(StringManager.TITLE_RESET_PASSWORD);
        return;
      }

      // Checks run in order: every field filled, the two entries matching, then the password
      // format. The first failure shows its popup and stops.
      if (!obj.CheckInput())
      {
        UIPopupManager.CreatePopup<UIPopupBase>(StringManager.PASSWORD_NOT_MATCH, null)
          .SetTitle(StringManager.TITLE_RESET_PASSWORD);
        return;
      }

      if (!obj.ValidatePassword())
      {
        UIPopupManager.CreatePopup<UIPopupBase>(
          StringManager.PASSWORD_INVALID_FORMAT, null).SetTitle(StringManager.TITLE_RESET_PASSWORD);

        return;
      }

      RunRequest(ChangePassword(obj.GetNewPassword())).Forget();
    }
  }

  public void OnRequestToken()
  {
    // Public entry that runs the same step logic as the request button.
    onClickRequest();
  }
}

/// <summary>
/// Shape of the decoded token payload; iat and exp are the JWT issued-at and expiry claims.
/// </summary>
[Serializable]
public class decodedData
{
  public int    id;
  public string role;
  public string email;
  public int    iat;
  public int    exp;
}
