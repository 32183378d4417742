/*
 * Registers for event entries, cancels them and lists events. Registration and cancellation send
 * the same PostRegisterCourseRequest body and differ only in the POST or DELETE method. Both
 * return (success, message), with the server's text on a 403. The list calls return Course arrays,
 * or null after logging.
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
		public static partial class Event
		{
			public static async UniTask<Tuple<bool, string>> RegisterEvent(PostRegisterCourseRequest.PostObject postData)
			{
				PostRegisterCourseRequest req = Api.CreateRequest<PostRegisterCourseRequest> ("POST");
				req.SetPostData (postData);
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
			/// A 403 without a response body yields (false, null) here rather than the transport
			/// error.
			/// </summary>
			public static async UniTask<Tuple<bool, string>> CancelRegisterEvent(PostRegisterCourseRequest.PostObject postData)
			{
				PostRegisterCourseRequest req = Api.CreateRequest<PostRegisterCourseRequest> ("DELETE");
				req.SetPostData (postData);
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
			/// Returns the response's eventInfos array, or null after logging the transport error.
			/// </summary>
			public static async UniTask<Course []> GetRegisteredEvents()
			{
				GetRegisteredEventRequest req = Api.CreateRequest<GetRegisteredEventRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.eventInfos;
				} else {
					Debug.LogError ($"Can't Get Registered Event Info: {req.ErrorMessage}");
					return null;
				}			
			}

			/// <summary>
			/// Reuses the course listing request with type 1 and RuntimeData.courseCount as take.
			/// Race.GetRaces uses type 2 and PlayMode.GetTrainingMode uses type 3 on the same
			/// request.
			/// </summary>
			public static async UniTask<Course []> GetEvents()
			{
				GetCourseRequest req = Api.CreateRequest<GetCourseRequest> ("GET");
				req.AddParam ("take", RuntimeData.courseCount);
				req.AddParam ("type", 1);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.courses;
				} else {
					Debug.LogError ($"Can't Get Event Info: {req.ErrorMessage}");
					return null;
				}				
			}
				
			
		}	
	}
}
