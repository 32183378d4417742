/*
 * Lists entries for the play modes: training courses, VR courses, free-ride entries and share
 * rides, plus a free-ride result by id. Each method builds a GET and awaits it. On success it logs
 * the returned array length or result; on failure it logs and returns null. Nothing is stored in
 * RuntimeData.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using LucidSight.DI.Usage;
using UniRx.Async;
using WELVOVEX;

namespace Networking
{
	public static partial class Api
	{
		public static partial class PlayMode
		{
			/// <summary>
			/// Uses the shared course listing request with type 3, capped by
			/// RuntimeData.courseCount as it stands at call time.
			/// </summary>
			public static async UniTask<Course[] > GetTrainingMode()
			{
				GetCourseRequest req = Api.CreateRequest<GetCourseRequest> ("GET");
				req.AddParam ("take", RuntimeData.courseCount);
				req.AddParam ("type",3);
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.courses.Length}");
					return req.ResponseData.courses;
				} else {
					Debug.LogError ($"Can't Get FreeRide Info: {req.ErrorMessage}");
					return null;
				}
			}

			/// <summary>
			/// Filters share rides only by userId, with no take, status or order parameters, unlike
			/// GetShareRideMode.
			/// </summary>
			public static async UniTask<ShareRideCourse[] > GetShareRideUserId(int id)
			{
				GetShareRideRequest req = Api.CreateRequest<GetShareRideRequest> ("GET");
				req.AddParam ("userId",id);
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.shareRideInfos.Length}");
					return req.ResponseData.shareRideInfos;
				} else {
					Debug.LogError ($"Can't Get Training Info: {req.ErrorMessage}");
					return null;
				}
			}

			public static async UniTask<Course[] > GetVRCourse()
			{
				GetVRCourseRequest req = Api.CreateRequest<GetVRCourseRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.courses.Length}");
					return req.ResponseData.courses;
				} else {
					Debug.LogError ($"Can't Get Courses: {req.ErrorMessage}");
					return null;
				}
			}
			public static async UniTask<Course[] > GetFreeRideMode()
			{
				GetFreeRideRequest req = Api.CreateRequest<GetFreeRideRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.freeRideInfos.Length}");
					return req.ResponseData.freeRideInfos;
				} else {
					Debug.LogError ($"Can't Get Training Info: {req.ErrorMessage}");
					return null;
				}
			}

			/// <summary>
			/// Asks for up to 999999 share rides with status 0, sorted descending. It uses the same
			/// request type as GetShareRideUserId and Courses.GetNearestShareRide.
			/// </summary>
			public static async UniTask<ShareRideCourse[] > GetShareRideMode()
			{
				GetShareRideRequest req = Api.CreateRequest<GetShareRideRequest> ("GET");
				req.AddParam ("take", 999999);
				req.AddParam ("status", 0);
				req.AddParam ("order", "desc");
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.shareRideInfos.Length}");
					return req.ResponseData.shareRideInfos;
				} else {
					Debug.LogError ($"Can't Get Training Info: {req.ErrorMessage}");
					return null;
				}
			}

			/// <summary>
			/// Sends the free-ride id in the freerideId query parameter and logs the single result
			/// before returning it.
			/// </summary>
			public static async UniTask<ResultGame > GetFreeRideResultMode(int freerideId)
			{
				GetFreeRideResultRequest req = Api.CreateRequest<GetFreeRideResultRequest> ("GET");
				req.AddParam ("freerideId", freerideId);
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.result}");
					return req.ResponseData.result;
				} else {
					Debug.LogError ($"Can't Get FreeRide Info: {req.ErrorMessage}");
					return null;
				}
			}
				
			
		}	
	}
}
