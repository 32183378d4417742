/*
 * Wraps the account endpoints: login, logout, registration, email and token checks, password
 * reset, account deletion and image uploads. Each method builds a typed request with
 * Api.CreateRequest and attaches query parameters, a JSON body or a multipart form. It then awaits
 * Send and maps ErrorMessage to a return value; the Facebook uploads use ErrorCode instead. Login
 * creates the shared RuntimeData.user, which GetUserInfo fills and which the Facebook and Twitter
 * uploads read or write.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using LucidSight.DI.Usage;
using UniRx.Async;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

namespace Networking
{
	public static partial class Api
	{
		public static partial class Auth
		{
			/// <summary>
			/// Inside Auth the simple name ForbiddenStatusCode binds to this nested class rather
			/// than Api.ForbiddenStatusCode. Error bodies here are therefore read through the
			/// statusCode and message keys declared below.
			/// </summary>
			public class ForbiddenStatusCode

			{
				[JsonProperty ("statusCode")]
				public string StatusCode { get; set; }

				[JsonProperty ("message")]
				public string Message { get; set; }
			}

			/// <summary>
			/// Returns null when there is no body. When the body parses, it returns its message
			/// field, which is null if the key is absent. It returns fallback only when Json.NET
			/// throws while parsing. Example: {"message":"x"} gives x, and a body of oops gives
			/// fallback.
			/// </summary>
			private static string ReadServerMessage (string data, string fallback)
			{
				if (data == null) return null;
				try {
					return JsonConvert.DeserializeObject<ForbiddenStatusCode> (data)?.Message;
				} catch (JsonException) {
					return fallback;
				}
			}
			/// <summary>
			/// Stores the returned tokens in a new RuntimeData.user before awaiting GetUserInfo,
			/// because that call assigns the info field of the object set here. The result is
			/// (true, null) whether or not the info fetch succeeds.
			/// </summary>
			public static async UniTask<Tuple<bool, string>> Login(PostLoginRequest.PostObject postData)
			{
				PostLoginRequest req = Api.CreateRequest<PostLoginRequest> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					UserData userData = new UserData () {
						AccessToken = req.ResponseData.AccessToken,
						RefreshToken = req.ResponseData.RefreshToken
					};
					RuntimeData.user = userData;
					await User.GetUserInfo ();
					return new Tuple<bool, string> (true, null);
				} else {
					// On an error with a body, the server message is read from JSON; a body that
					// is not that JSON yields the transport error instead.
					string forbiddenMsg = ReadServerMessage (req.Data, req.ErrorMessage);
					// Both 403 and 400 take the server's message, and any other status keeps the
					// transport error. For example, a 400 with {"message":"x"} returns x, and a
					// 500 returns req.ErrorMessage. A 403 or 400 with no body returns a null
					// message.
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					message = req.StatusCode == System.Net.HttpStatusCode.BadRequest ? forbiddenMsg : message;
					return new Tuple<bool, string> (false, message);
				}
			}

			/// <summary>
			/// Declared async void, so callers cannot await it and learn the outcome only through
			/// the callbacks. On success, onSuccess runs before the user is cleared and the scene
			/// at build index 0 is loaded. On failure RuntimeData.user is kept.
			/// </summary>
			public static async void Logout (Action onSuccess = null, Action<string> onError = null)
			{
				PostLogoutRequest req = Api.CreateRequest<PostLogoutRequest> ("POST");
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ("Logout Success");
					onSuccess?.Invoke ();
					RuntimeData.user = null;
					SceneManager.LoadScene (0);
				} else {
					onError?.Invoke(req.ErrorMessage);
					Debug.LogError ("Logout Failed");
				}
				
			}

			public static async UniTask<bool> DeleteAccount ()
			{
				DeleteAccountRequest req = Api.CreateRequest<DeleteAccountRequest> ("DELETE");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					Debug.LogError ("Account Delete Failed");
				}
				return false;
			}

			/// <summary>
			/// Touches no RuntimeData. Only a 403 replaces the transport error with the server's
			/// message; a 400 keeps the transport error, unlike Login.
			/// </summary>
			public static async UniTask<Tuple<bool, string>> Register(PostRegisterRequest.PostObject postData)
			{
				PostRegisterRequest req = Api.CreateRequest<PostRegisterRequest> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					string forbiddenMsg = ReadServerMessage (req.Data, req.ErrorMessage);
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}

			/// <summary>
			/// Returns the response Id on success and the error text on failure, both as strings,
			/// so the value alone does not tell the two apart.
			/// </summary>
			public static async UniTask<string> EmailCheck(PostEmailVerifyRequest.PostObject postData)
			{
				PostEmailVerifyRequest req = Api.CreateRequest<PostEmailVerifyRequest> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.Id;
				} else {
					Debug.LogError ($"Can't send email check request!: {req.ErrorMessage}");
					return req.ErrorMessage;
				}
			}

			/// <summary>
			/// Sends token and email as query parameters on a GET. False means either a failed
			/// request or a reply with Success false.
			/// </summary>
			public static async UniTask<bool> TokenCheck(string token, string email)
			{
				PostTokenVerifyRequest req = Api.CreateRequest<PostTokenVerifyRequest> ("GET");
				req.AddParam ("token",token);
				req.AddParam ("email", email);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.Success;
				} else {
					Debug.LogError ($"Can't send token check request!: {req.ErrorMessage}");
					return false;
				}
			}

			public static async UniTask<bool> ChangePassword(PostChangePasswordRequest.PostObject postData)
			{
				PostChangePasswordRequest req = Api.CreateRequest<PostChangePasswordRequest> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					Debug.LogError ($"Can't send request reset password!: {req.ErrorMessage}");
					return false;
				}
			}

			public static async UniTask<bool> SendEmailResetPW(PostResetPassword.PostObject postData)
			{
				PostResetPassword req = Api.CreateRequest<PostResetPassword> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					Debug.LogError ($"Can't send request reset password!: {req.ErrorMessage}");
					return false;
				}
			}

			public static async UniTask<bool> VerifyResetPassword(string token, string email)
			{
				GetResetPassword req = Api.CreateRequest<GetResetPassword> ("GET");
				req.AddParam ("token", token);
				req.AddParam ("email", email);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.Success;
				} else {
					Debug.LogError ($"Can't send verify reset password!: {req.ErrorMessage}");
					return false;
				}
			}

			public static async UniTask<bool> ResetPassword(PutResetPassword.PostObject postData, string token)
			{
				PutResetPassword req = Api.CreateRequest<PutResetPassword> ("PUT");
				req.AddParam ("token", token);
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.Success;
				} else {
					Debug.LogError ($"Can't send change password request!: {req.ErrorMessage}");
					return false;
				}
			}

			/// <summary>
			/// Success means ErrorCode is exactly 201; ErrorMessage is not checked. The returned
			/// URL is written to RuntimeData.user.info.iconUrl, so a user with loaded info must
			/// exist.
			/// </summary>
			public static async UniTask<bool> FacebookUpload(byte[] ImageData ,string fileName)
			{
				PostFacebookImage req = Api.CreateRequest<PostFacebookImage> ("POST");
				WWWForm form = new WWWForm ();
				form.AddBinaryData ("file", ImageData, fileName);
				req.SetWWWFromData (form);
				await req.Send ();
				if (req.ErrorCode == 201) {
					Debug.Log($" Upload to : {req.ResponseData.url}");
					RuntimeData.user.info.iconUrl = req.ResponseData.url;
					return true;
				} else {
					Debug.LogError ($"Uploading error: {req.ErrorCode}");
					return false;
				}
			}

			/// <summary>
			/// Performs the same upload as FacebookUpload but returns the URL, or null unless
			/// ErrorCode is 201. It never reads RuntimeData.user, so no signed-in user is needed.
			/// </summary>
			public static async UniTask<string> FacebookUploadRegis(byte[] ImageData, string fileName)
			{
				PostFacebookImage req = Api.CreateRequest<PostFacebookImage> ("POST");
				WWWForm form = new WWWForm ();
				form.AddBinaryData ("file", ImageData, fileName);
				req.SetWWWFromData (form);
				await req.Send ();
				if (req.ErrorCode == 201) {
					Debug.Log ($" Upload to : {req.ResponseData.url}");
					return req.ResponseData.url;
				} else {
					Debug.LogError ($"Uploading error: {req.ErrorCode}");
					return null;
				}
			}

			/// <summary>
			/// Puts the Twitter tokens from RuntimeData.user and a fixed caption into the form next
			/// to the image, so RuntimeData.user must be set.
			/// </summary>
			public static async UniTask<bool> TwitterUpload(byte[] ImageData, string fileName)
			{
				PostTwitterImage req = Api.CreateRequest<PostTwitterImage> ("POST");
				WWWForm form = new WWWForm ();
				form.AddBinaryData ("file", ImageData, fileName);
				form.AddField ("accessToken", RuntimeData.user.TwitterAccessToken);
				form.AddField ("refreshToken", RuntimeData.user.TwitterRefreshToken);
				form.AddField ("caption", "My race result!");
				req.SetWWWFromData (form);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					Debug.LogError ($"Uploading error: {req.ErrorMessage}");
					return false;
				}
			}
		}
	}
}
