/*
 * Sends equipment changes and purchases as PUT requests with a typed body, covering bicycles,
 * avatars, helmets and special items. It also fetches single bicycles and avatars by id. The eight
 * PUT methods share one shape. On success they return (true, null); otherwise they return (false,
 * message), with the server's text for a 403 and the transport error for any other status. The two
 * lookups append the id to the request path and return null on failure.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using LucidSight.DI.Usage;
using UniRx.Async;
using Newtonsoft.Json;

namespace Networking
{
	public static partial class Api
	{
		public static partial class Customize
		{
			/// <summary>
			/// None of the PUT methods here reloads user info, unlike User.PutUserInfo.
			/// RuntimeData.user.info keeps its old values until something fetches it again.
			/// </summary>
			public static async UniTask<Tuple<bool, string>> ChangeBicycle(PutCustomizeBicycleRequest.PutObject putData)
			{
				PutCustomizeBicycleRequest req = Api.CreateRequest<PutCustomizeBicycleRequest> ("PUT");
				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					// Here ForbiddenStatusCode binds to Api.ForbiddenStatusCode. The body is
					// parsed only for a 403 that has one; for example, {"message":"x"} returns x.
					// A 403 with no body gives a null message rather than the transport error.
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}

			public static async UniTask<Tuple<bool, string>> ChangeAvatar(PutCustomizeAvatarRequest.PutObject putData)
			{
				PutCustomizeAvatarRequest req = Api.CreateRequest<PutCustomizeAvatarRequest> ("PUT");
				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}

			/// <summary>
			/// Helmets follow the same change and buy pairing as bicycles and avatars; only the
			/// request type and its PutObject differ.
			/// </summary>
			public static async UniTask<Tuple<bool, string>> ChangeHelmet(PutCustomizeHelmetRequest.PutObject putData)
			{
				PutCustomizeHelmetRequest req = Api.CreateRequest<PutCustomizeHelmetRequest> ("PUT");
				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}

			/// <summary>
			/// Buying and changing are separate requests. This method sends only the purchase and
			/// does not call ChangeBicycle.
			/// </summary>
			public static async UniTask<Tuple<bool, string>> BuyBicycle(PutBuyBicycleRequest.PutObject putData)
			{
				PutBuyBicycleRequest req = Api.CreateRequest<PutBuyBicycleRequest> ("PUT");
				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}

			/// <summary>
			/// Takes PutBuyAvatarRequest.PutObject, a different body type from the one ChangeAvatar
			/// sends, so buying and selecting an avatar are distinct requests.
			/// </summary>
			public static async UniTask<Tuple<bool, string>> BuyAvatar(PutBuyAvatarRequest.PutObject putData)
			{
				PutBuyAvatarRequest req = Api.CreateRequest<PutBuyAvatarRequest> ("PUT");
				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}

			public static async UniTask<Tuple<bool, string>> BuyHelmet(PutBuyHelmetRequest.PutObject putData)
			{
				PutBuyHelmetRequest req = Api.CreateRequest<PutBuyHelmetRequest> ("PUT");
				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}

			public static async UniTask<Tuple<bool, string>> BuySpecialItem(PutBuySpecialItemRequest.PutObject putData)
			{
				PutBuySpecialItemRequest req = Api.CreateRequest<PutBuySpecialItemRequest> ("PUT");
				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}

			/// <summary>
			/// Uses the same error mapping as the purchases. A 403 without a body gives (false,
			/// null), so a caller showing the message needs its own fallback text.
			/// </summary>
			public static async UniTask<Tuple<bool, string>> UseSpecialItem(PutUseItemRequest.PutObject putData)
			{
				PutUseItemRequest req = Api.CreateRequest<PutUseItemRequest> ("PUT");
				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}

			/// <summary>
			/// Appends the id directly to the path attribute; for example, id 4 adds "4". Returns
			/// the response's bicycle, or null after logging.
			/// </summary>
			public static async UniTask<Bicycle> GetBicycleFromId (int id)
			{
				GetBicycleFromIdRequest req = Api.CreateRequest<GetBicycleFromIdRequest> ("GET");
				req.Path +=  $"{id}";
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.bicycle;
				} else {
					Debug.LogError ($"Can't Get Bicycle: {req.ErrorMessage}");
					return null;
				}	
			}

			/// <summary>
			/// Uses the same path scheme as GetBicycleFromId and returns the response's avatar
			/// field, or null.
			/// </summary>
			public static async UniTask<Avatar> GetAvatarFromId (int id)
			{
				GetAvatarFromIdRequest req = Api.CreateRequest<GetAvatarFromIdRequest> ("GET");
				req.Path +=  $"{id}";
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.avatar;
				} else {
					Debug.LogError ($"Can't Get Avatar: {req.ErrorMessage}");
					return null;
				}	
			}
		}
	}
}
