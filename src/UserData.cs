using UnityEngine;

/// <summary>
/// Holds the session tokens for the game API and for Twitter, together with the profile. The tokens
/// come from the login response.
/// </summary>
public class UserData
{
    /// <summary>
	/// api 利用するアクセストークン
	/// </summary>
	public string AccessToken;

    /// <summary>
	/// リフレッシュトークン
	/// </summary>
	public string RefreshToken;

    /// <summary>
    /// Twitter のアクセストークン
    /// </summary>
    public string TwitterAccessToken;

    /// <summary>
    /// Twitter のリフレッシュトークン
    /// </summary>
    public string TwitterRefreshToken;
    /// <summary>
    /// 個人情報
    /// </summary>
    public UserInfo info;

    /// <summary>
    /// Type
    /// </summary>
    public int type;

}
