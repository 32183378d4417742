using Networking;

using Networking.Attributes;

/// <summary>
/// Creates an account with the full profile and starting gear and returns only an access token,
/// with no refresh token, unlike login.
/// </summary>
[Path("api/register")]
public class PostRegisterRequest : RequestBase<PostRegisterRequest.PostObject, PostRegisterRequest.ResponseObject>
{
    /// <summary>
    /// API Request data.
    /// </summary>
    [System.Serializable]
    public class PostObject
    {
        /// <summary>
        /// json メール
        /// </summary>
        [Newtonsoft.Json.JsonProperty("email")]
        public string Email;

        /// <summary>
        /// パスワード
        /// </summary>
        [Newtonsoft.Json.JsonProperty("password")]
        public string Password;

        /// <summary>
        /// ニックネーム
        /// </summary>
        [Newtonsoft.Json.JsonProperty("nickname")]
        public string Nickname;

        /// <summary>
        /// 性別 (0=男性 1=女性)
        /// </summary>
        [Newtonsoft.Json.JsonProperty("gender")]
        public int Gender;

        /// <summary>
        /// 誕生年月日
        /// </summary>
        [Newtonsoft.Json.JsonProperty("birthday")]
        public string BirthDay;

        /// <summary>
        /// 身長
        /// </summary>
        [Newtonsoft.Json.JsonProperty("height")]
        public int Height;

        /// <summary>
        /// 体重
        /// </summary>
        [Newtonsoft.Json.JsonProperty("weight")]
        public int Weight;

        /// <summary>
        /// 国籍
        /// </summary>
        [Newtonsoft.Json.JsonProperty("nationalityId")]
        public int NationalityId;

        /// <summary>
        /// プロフィールアイコンID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("iconId")]
        public int IconId;

        /// <summary>
        /// プロフィールアイコンURL
        /// </summary>
        [Newtonsoft.Json.JsonProperty("iconUrl")]
        public string IconUrl;

        /// <summary>
        /// 自己紹介
        /// </summary>
        [Newtonsoft.Json.JsonProperty("introduction")]
        public string Introduction;

        /// <summary>
        /// 称号
        /// </summary>
        [Newtonsoft.Json.JsonProperty("title")]
        public string Title;

        /// <summary>
        /// 購入アパターID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("avatarId")]
        public int AvatarId;

        /// <summary>
        /// 購入バイクID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("bicycleId")]
        public int BicycleID;

        /// <summary>
        /// 0:MTB, 1:RB
        /// </summary>
        [Newtonsoft.Json.JsonProperty("bicycleFrameChangeState")]
        public int BicycleFrameChangeState;

        /// <summary>
        /// FFFFFF
        /// </summary>
        [Newtonsoft.Json.JsonProperty("bicycleFrameColor")]
        public string BicycleFrameColor;

        /// <summary>
        /// Team id is sent as a plain int, and an unset value goes out as zero.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("teamId")]
        public int TeamId;
    }

    /// <summary>
    /// API Response data.
    /// </summary>
    [System.Serializable]
    public class ResponseObject : ResponceObjectBase
    {
        /// <summary>
        /// api 利用するアクセストークン
        /// </summary>
        [Newtonsoft.Json.JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }

}
