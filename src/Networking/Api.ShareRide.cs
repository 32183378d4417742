/*
 * Creates, updates, joins, leaves and deletes share rides. Every failure branch shows a popup with
 * the chosen message and an empty title before returning, so the user sees the error even if the
 * caller ignores the result. The message is the server's text for a 403 and the transport error
 * otherwise. Only CreateShareRide returns data: the new ride's id.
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
		public static partial class ShareRide
		{
			public static async UniTask<Tuple<bool, int>> CreateShareRide(PostCreateShareRideRequest.PostObject postData)
			{
				PostCreateShareRideRequest req = Api.CreateRequest<PostCreateShareRideRequest> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					// Returns the new id on success. Failure returns id 0, so the boolean, not the
					// id, tells the cases apart.
					return new Tuple<bool, int> (true, req.ResponseData.Id);
				} else {
					// A 403 without a body leaves message null, and that null is passed to the
					// popup as is.
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					UIPopupManager.CreatePopup<UIPopupBase>(message).SetTitle(""); 
					return new Tuple<bool, int> (false, 0);
				}
			}

			public static async UniTask<bool> UpdateShareRide(PutUpdateShareRideRequest.PutObject postData, int courseId)
			{
				PutUpdateShareRideRequest req = Api.CreateRequest<PutUpdateShareRideRequest> ("PUT");
				// The id is appended directly to the path; for example, courseId 9 adds "9".
				req.Path += courseId.ToString();
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					UIPopupManager.CreatePopup<UIPopupBase>(message).SetTitle("");
					return false;
				}
			}

			public static async UniTask<bool> JoinShareRide(int shareRideId)
			{
				PostShareRidePlayerJoinRequest req = Api.CreateRequest<PostShareRidePlayerJoinRequest> ("POST");
				// Builds the join path from the id and fixed segments; for example, shareRideId 3
				// adds "3/players/join". No body is set.
				req.Path += $"{shareRideId}/players/join";
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					UIPopupManager.CreatePopup<UIPopupBase>(message).SetTitle("");
					return false;
				}
			}

			public static async UniTask<bool> LeaveShareRide(int shareRideId)
			{
				PostShareRidePlayerLeaveRequest req = Api.CreateRequest<PostShareRidePlayerLeaveRequest> ("POST");
				// Same scheme as JoinShareRide with a leave segment; for example, 3 adds
				// "3/players/leave".
				req.Path += $"{shareRideId}/players/leave";
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					UIPopupManager.CreatePopup<UIPopupBase>(message).SetTitle("");
					return false;
				}
			}

			public static async UniTask<bool> DeleteShareRide(int shareRideId)
			{
				// Uses DELETE on the ride's own path; for example, shareRideId 3 adds "3".
				DeleteShareRideRequest req = Api.CreateRequest<DeleteShareRideRequest> ("DELETE");
				req.Path += $"{shareRideId}";
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					UIPopupManager.CreatePopup<UIPopupBase>(message).SetTitle("");
					return false;
				}
			}
		}		
	}
}
