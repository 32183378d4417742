/*
 * Registers for race entries, cancels them and lists races, using the same request types as Event.
 * RegisterRace handles error bodies differently from the cancellation. Registration and
 * cancellation share PostRegisterCourseRequest and differ only in POST or DELETE.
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
		public static partial class Race
		{
			public static async UniTask<Tuple<bool, string>> RegisterRace(PostRegisterCourseRequest.PostObject postData)
			{
				PostRegisterCourseRequest req = Api.CreateRequest<PostRegisterCourseRequest> ("POST");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					string forbiddenMsg = null;
					try {
						// Parses the body for any failing status and swallows a JsonException, so
						// a malformed body leaves forbiddenMsg null.
						forbiddenMsg = req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data)?.Message : null;
					} catch (JsonException) {
					}
					// Only a 403 uses the server text, falling back to the transport error when
					// none was read. For example, a 403 with {"message":"x"} gives x, and a 403
					// whose body is not JSON gives req.ErrorMessage.
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? (forbiddenMsg ?? req.ErrorMessage) : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}

			public static async UniTask<Tuple<bool, string>> CancelRegisterRace(PostRegisterCourseRequest.PostObject postData)
			{
				PostRegisterCourseRequest req = Api.CreateRequest<PostRegisterCourseRequest> ("DELETE");
				req.SetPostData (postData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					// Unlike RegisterRace, there is no fallback here: a 403 without a body gives a
					// null message.
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}

			public static async UniTask<Course []> GetRegisteredRaces()
			{
				GetRegisteredRaceRequest req = Api.CreateRequest<GetRegisteredRaceRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.raceInfos;
				} else {
					Debug.LogError ($"Can't Get Registered Event Info: {req.ErrorMessage}");
					return null;
				}			
			}

			/// <summary>
			/// Uses the same listing request as Event.GetEvents, with type 2.
			/// </summary>
			public static async UniTask<Course []> GetRaces()
			{
				GetCourseRequest req = Api.CreateRequest<GetCourseRequest> ("GET");
				req.AddParam ("take", RuntimeData.courseCount);
				req.AddParam ("type", 2);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.courses;
				} else {
					Debug.LogError ($"Can't Get Race Info: {req.ErrorMessage}");
					return null;
				}				
			}
				
			
		}	
	}
}
