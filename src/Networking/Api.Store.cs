/*
 * Covers the store catalogue, point purchases and subscriptions. The bicycle, avatar, helmet and
 * special item lists each load in two steps: a private count request, then a private list request
 * whose take is that count. The list step caches its result in RuntimeData. The free lists,
 * purchases and subscription calls are single requests. Subscription calls return either the
 * server's own success flag and message, or false with the transport error.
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
		public static partial class Store
		{
			/// <summary>
			/// Caches the bicycles in RuntimeData.bicycleStores only on success. A failed request
			/// leaves the previous cache in place.
			/// </summary>
			static async UniTask<Bicycle[]> GetBicycleStoreList(int takeAmount)
			{
				GetBicycleStoreListRequest req = Api.CreateRequest<GetBicycleStoreListRequest> ("GET");
				req.AddParam ("take", takeAmount);
				await req.Send ();
				if (req.ErrorMessage == null) {
					RuntimeData.bicycleStores = req.ResponseData.bicycles;
					return req.ResponseData.bicycles;
				} else {
					Debug.LogError ($"Can't Get Bicycle Store List: {req.ErrorMessage}");
					return null;
				}			
			}

			/// <summary>
			/// Returns 0 on failure. The public list method then sends take=0 instead of skipping
			/// the list request.
			/// </summary>
			static async UniTask<int> GetBicycleStoreCount()
			{
				GetBicycleCountRequest req = Api.CreateRequest<GetBicycleCountRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.count}");
					return req.ResponseData.count;
				} else {
					Debug.LogError ($"Can't get bicycle count: {req.ErrorMessage}");
					return 0;
				}			
			}

			/// <summary>
			/// Caches avatars in RuntimeData.avatarStores only on success.
			/// </summary>
			static async UniTask<Avatar[]> GetAvatarStoreList(int takeAmount)
			{
				GetAvatarStoreListRequest req = Api.CreateRequest<GetAvatarStoreListRequest> ("GET");
				req.AddParam ("take", takeAmount);
				await req.Send ();
				if (req.ErrorMessage == null) {
					RuntimeData.avatarStores = req.ResponseData.avatars;
					return req.ResponseData.avatars;
				} else {
					Debug.LogError ($"Can't get avatar store List: {req.ErrorMessage}");
					return null;
				}			
			}

			static async UniTask<int> GetAvatarStoreCount()
			{
				GetAvatarCountRequest req = Api.CreateRequest<GetAvatarCountRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					
					Debug.Log ($" {req.ResponseData.count}");
					return req.ResponseData.count;
				} else {
					Debug.LogError ($"Can't get avatar count: {req.ErrorMessage}");
					return 0;
				}			
			}

			/// <summary>
			/// Caches helmets in RuntimeData.helmetStores only on success.
			/// </summary>
			static async UniTask<Helmet[]> GetHelmetStoreList(int takeAmount)
			{
				GetHelmetStoreListRequest req = Api.CreateRequest<GetHelmetStoreListRequest> ("GET");
				req.AddParam ("take", takeAmount);
				await req.Send ();
				if (req.ErrorMessage == null) {
					RuntimeData.helmetStores = req.ResponseData.helmets;
					return req.ResponseData.helmets;
				} else {
					Debug.LogError ($"Can't get avatar store List: {req.ErrorMessage}");
					return null;
				}			
			}

			static async UniTask<int> GetHelmetStoreCount()
			{
				GetHelmetCountRequest req = Api.CreateRequest<GetHelmetCountRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.count}");
					return req.ResponseData.count;
				} else {
					Debug.LogError ($"Can't get helmet count: {req.ErrorMessage}");
					return 0;
				}			
			}

			/// <summary>
			/// Makes two GETs in sequence. For example, a count of 12 leads to a list request with
			/// take=12, whose result is also cached in RuntimeData.bicycleStores.
			/// </summary>
			public static async UniTask<Bicycle[]> GetBicycleStoreList()
			{
				return await GetBicycleStoreList (await GetBicycleStoreCount ());
			}

			/// <summary>
			/// Same two-step load as the bicycle list, caching into RuntimeData.avatarStores.
			/// </summary>
			public static async UniTask<Avatar[]> GetAvatarStoreList()
			{
				return await GetAvatarStoreList (await GetAvatarStoreCount ());
			}

			/// <summary>
			/// Same two-step load, caching into RuntimeData.helmetStores.
			/// </summary>
			public static async UniTask<Helmet[]> GetHelmetStoreList()
			{
				return await GetHelmetStoreList (await GetHelmetStoreCount ());
			}
			
			/// <summary>
			/// Caches special items in RuntimeData.specialItems only on success.
			/// </summary>
			static async UniTask<SpecialItem[]> GetSpecialItemStoreList(int takeAmount)
			{
				GetSpecialItemStoreListRequest req = Api.CreateRequest<GetSpecialItemStoreListRequest> ("GET");
				req.AddParam ("take", takeAmount);
				await req.Send ();
				if (req.ErrorMessage == null) {
					RuntimeData.specialItems = req.ResponseData.specialItems;
					return req.ResponseData.specialItems;
				} else {
					Debug.LogError ($"Can't get item store List: {req.ErrorMessage}");
					return null;
				}			
			}

			static async UniTask<int> GetSpecialItemStoreCount()
			{
				GetSpecialItemCountRequest req = Api.CreateRequest<GetSpecialItemCountRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.count}");
					return req.ResponseData.count;
				} else {
					Debug.LogError ($"Can't get item count: {req.ErrorMessage}");
					return 0;
				}			
			}

			/// <summary>
			/// Same two-step load for special items. A failed count sends take=0.
			/// </summary>
			public static async UniTask<SpecialItem[]> GetSpecialItemStoreList()
			{
				return await GetSpecialItemStoreList (await GetSpecialItemStoreCount ());
			}

			/// <summary>
			/// Makes a single GET with no take parameter. The bicycles sit one level deeper, in
			/// result.items, and are not cached.
			/// </summary>
			public static async UniTask<Bicycle[]> GetFreeBicycleStoreList()
			{
				GetBicycleStoreFreeListRequest req = Api.CreateRequest<GetBicycleStoreFreeListRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.result.items;
				} else {
					Debug.LogError ($"Can't Get Bicycle Store List: {req.ErrorMessage}");
					return null;
				}			
			}

			/// <summary>
			/// Same shape as GetFreeBicycleStoreList, for avatars, and also uncached.
			/// </summary>
			public static async UniTask<Avatar[]> GetFreeAvatarStoreList()
			{
				GetAvatarStoreFreeListRequest req = Api.CreateRequest<GetAvatarStoreFreeListRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.result.items;
				} else {
					Debug.LogError ($"Can't get avatar store List: {req.ErrorMessage}");
					return null;
				}			
			}

			/// <summary>
			/// On success the second tuple item is the response's Code; on failure it is the
			/// transport error. What the string means depends on the flag.
			/// </summary>
			public static async UniTask<Tuple<bool, string>> BuyPoint(PostBuyPointRequest.PostObject postData)
			{
				PostBuyPointRequest req = Api.CreateRequest<PostBuyPointRequest> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, req.ResponseData.Code);
				} else {
					Debug.LogError ($"Can't sent request buy point!: {req.ErrorMessage}");
					return new Tuple<bool, string>(false ,req.ErrorMessage);
				}
			}

			/// <summary>
			/// Makes a single GET and caches the plans in RuntimeData.subscriptionPlans on success.
			/// </summary>
			public static async UniTask<Plan[]> GetSubscriptionPlanList()
			{
				GetSubscriptionPlanRequest req = Api.CreateRequest<GetSubscriptionPlanRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					RuntimeData.subscriptionPlans = req.ResponseData.plans;
					return req.ResponseData.plans;
				} else {
					Debug.LogError ($"Can't get subscription plan List: {req.ErrorMessage}");
					return null;
				}			
			}

			/// <summary>
			/// A completed request can still return false, because the tuple carries the server's
			/// Success and Message as sent. Only a failed request gives (false, transport error).
			/// </summary>
			public static async UniTask<Tuple<bool, string>> SubscriptionIos(PostIosSubscription.PostObject postData)
			{
				PostIosSubscription req = Api.CreateRequest<PostIosSubscription> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string>(req.ResponseData.Success, req.ResponseData.Message);
				} else {
					Debug.LogError ($"Can't Subscription Ios: {req.ErrorMessage}");
					return new Tuple<bool, string>(false, req.ErrorMessage);
				}
			}

			/// <summary>
			/// Same mapping as SubscriptionIos, for the Android body type.
			/// </summary>
			public static async UniTask<Tuple<bool, string>> SubscriptionAndroid(PostAndroidSubscription.PostObject postData)
			{
				PostAndroidSubscription req = Api.CreateRequest<PostAndroidSubscription> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					
					return new Tuple<bool, string>(req.ResponseData.Success, req.ResponseData.Message);
				} else {
					Debug.LogError ($"Can't Subscription android: {req.ErrorMessage}");
					return new Tuple<bool, string>(false, req.ErrorMessage);
				}
			}

			/// <summary>
			/// Wraps the platform type in a PatchObject body sent with PATCH. Any failure returns
			/// false after a log line that leaves out the error text.
			/// </summary>
			public static async UniTask<bool> CancelSubscription(PatchSubscriptionCancelRequest.PlatformType platformType)
			{
				PatchSubscriptionCancelRequest req = Api.CreateRequest<PatchSubscriptionCancelRequest> ("PATCH");
				PatchSubscriptionCancelRequest.PatchObject putData = new PatchSubscriptionCancelRequest.PatchObject () {
					platformType = platformType
				};
				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					Debug.LogError ("Cancel Subscription Failed");
				}
				return false;
			}
			/// <summary>
			/// Sends a PATCH with no body and returns true only when the request itself succeeds.
			/// </summary>
			public static async UniTask<bool> RenewSubscription()
			{
				PatchSubscriptionRenewalRequest req = Api.CreateRequest<PatchSubscriptionRenewalRequest> ("PATCH");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					Debug.LogError ("Account Delete Failed");
				}
				return false;
			}
			/// <summary>
			/// Returns the response's paymentInfo, or null after logging when the request fails.
			/// </summary>
			public static async UniTask<PaymentInfo> RegisterSubscription(PostSubscriptionRegisterRequest.PostObject postData)
			{
				PostSubscriptionRegisterRequest req = Api.CreateRequest<PostSubscriptionRegisterRequest> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.paymentInfo;
				} else {
					Debug.LogError ("RegisterSubscription Failed");
				}
				return null;
			}
			/// <summary>
			/// Returns the server's isMember flag. A failed request also returns false, so false
			/// alone does not show whether the check ran.
			/// </summary>
			public static async UniTask<bool> CheckSubscriptionStaus()
			{
				GetSubscriptionCheckRequest req = Api.CreateRequest<GetSubscriptionCheckRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.isMember;
				} else {
					Debug.LogError ("CheckSubscriptionStaus Failed");
				}
				return false;
			}

			/// <summary>
			/// Returns the server's Success flag for the gift code, or false after logging the
			/// transport error.
			/// </summary>
			public static async UniTask<bool> SubscriptionByGiftCode(PostSubscriptionGiftCode.PostObject postData)
			{
				PostSubscriptionGiftCode req = Api.CreateRequest<PostSubscriptionGiftCode> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.Success;
				} else {
					Debug.LogError ($"Can't Subscription by GiftCode: {req.ErrorMessage}");
					return false;
				}
			}


		}
	}
}
