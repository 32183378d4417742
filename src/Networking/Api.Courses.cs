/*
 * Reads course data, results, ghosts and share-ride entries from the server. Each method builds a
 * GET through Api.CreateRequest and adds filters as query parameters or appends an id to the
 * request path. It then awaits Send and returns one field of the response. On failure it logs the
 * error and returns null, or 0 for the counts. None of these methods writes RuntimeData; GetCourse
 * and GetNearestShareRide only read from it.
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
		public static partial class Courses
		{
			/// <summary>
			/// The take limit is RuntimeData.courseCount as it stands at call time. This method
			/// does not refresh it, so a stale or zero value is sent unchanged. GetCourseCount
			/// returns the server count that can feed it.
			/// </summary>
			public static async UniTask<Course[] > GetCourse()
			{
				GetCourseRequest req = Api.CreateRequest<GetCourseRequest> ("GET");
				req.AddParam ("take", RuntimeData.courseCount);
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.courses.Length}");
					return req.ResponseData.courses;
				} else {
					Debug.LogError ($"Can't Get Courses: {req.ErrorMessage}");
					return null;
				}				
			}

			/// <summary>
			/// Returns 0 on failure, which looks the same as an empty course table.
			/// </summary>
			public static async UniTask<int> GetCourseCount()
			{
				GetCourseCountRequest req = Api.CreateRequest<GetCourseCountRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.courseCount}");
					return req.ResponseData.courseCount;
				} else {
					Debug.LogError ($"Can't Get Courses count: {req.ErrorMessage}");
					return 0;
				}				
			}

			/// <summary>
			/// The index is appended to the path attribute with no separator; for example, index 12
			/// adds "12". The attribute must therefore already end where the index belongs.
			/// </summary>
			public static async UniTask<int> GetReservedCount(int index)
			{
				GetReservedCountRequest req = Api.CreateRequest<GetReservedCountRequest> ("GET");
				req.Path += $"{index}";
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ($" {req.ResponseData.count}");
					return req.ResponseData.count;
				} else {
					Debug.LogError ($"Can't Get Reserved count: {req.ErrorMessage}");
					return 0;
				}				
			}

			public static async UniTask<Course> GetCourseFromId (int id)
			{
				GetCourseFromIdRequest req = Api.CreateRequest<GetCourseFromIdRequest> ("GET");
				req.Path += $"{id}";
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.course;
				} else {
					Debug.LogError ($"Can't Get Reserved count: {req.ErrorMessage}");
					return null;
				}	
			}

			public static async UniTask<ShareRideCourse> GetShareCourseFromId (int id)
			{
				GetShareRideFromIdRequest req = Api.CreateRequest<GetShareRideFromIdRequest> ("GET");
				req.Path += $"{id}";
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.shareRideCourse;
				} else {
					Debug.LogError ($"Can't Get Reserved count: {req.ErrorMessage}");
					return null;
				}	
			}

			/// <summary>
			/// Limited by take=50. The overload below adds a courseId filter to the same request
			/// type.
			/// </summary>
			public static async UniTask<ResultGame[]> GetResultHistory(int userId)
			{
				GetResultHistoryRequest req = Api.CreateRequest<GetResultHistoryRequest> ("GET");
				req.AddParam ("userId",userId);
				req.AddParam ("take", 50);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.results;
				} else {
					Debug.LogError ($"Can't Get Result History: {req.ErrorMessage}");
					return null;
				}
			}

			/// <summary>
			/// Logs the course id before sending. GetBestResult returns BestResult, while
			/// GetTraningBestResult uses a different request type and returns ResultGame.
			/// </summary>
			public static async UniTask<BestResult> GetBestResult(int courseId)
			{
				Debug.Log ($"ID: {courseId}");
				GetBestResult req = Api.CreateRequest<GetBestResult> ("GET");
				req.AddParam ("courseId",courseId);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.result;
				} else {
					Debug.LogError ($"Can't Get Best Result: {req.ErrorMessage}");
					return null;
				}
			}

			public static async UniTask<ResultGame[]> GetResultHistory(int userId, int courseId)
			{
				GetResultHistoryRequest req = Api.CreateRequest<GetResultHistoryRequest> ("GET");
				req.AddParam ("userId", userId);
				req.AddParam ("courseId", courseId);
				req.AddParam ("take", 50);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.results;
				} else {
					Debug.LogError ($"Can't get result history: {req.ErrorMessage}");
					return null;
				}
			}

			public static async UniTask<ResultGame> GetTraningBestResult(int courseId)
			{
				GetBestResultRequest req = Api.CreateRequest<GetBestResultRequest> ("GET");
				req.AddParam ("courseId", courseId);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.result;
				} else {
					Debug.LogError ($"Can't get best result: {req.ErrorMessage}");
					return null;
				}
			}

			public static async UniTask<GhostInfo []> GetGhost(int courseId)
			{
				GetGhostRequest req = Api.CreateRequest<GetGhostRequest> ("GET");
				req.AddParam ("courseId", courseId);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.result;
					
				}else {
					Debug.LogError ($"Can't get ghost: {req.ErrorMessage}");
					return null;	
				}
			}

			/// <summary>
			/// Appends the id and a fixed segment; for example, courseId 7 makes the path end in
			/// "7/players". The full path is logged before sending.
			/// </summary>
			public static async UniTask<PlayerInfo []> GetShareRidePlayer(int courseId)
			{
				GetShareRidePlayersRequest req = Api.CreateRequest<GetShareRidePlayersRequest> ("GET");
				req.Path += courseId + "/players";
				Debug.Log ($"path is {req.Path}");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.sharePlayerInfos;
					
				}else {
					Debug.LogError ($"Can't get players: {req.ErrorMessage}");
					return null;	
				}
			}

			/// <summary>
			/// Asks for one share ride (take 1) with status 0 for the current user, sorted
			/// ascending, so the single element returned is the first in that order. Reads
			/// RuntimeData.user.info.userId, so user info must be loaded first.
			/// </summary>
			public static async UniTask<ShareRideCourse []> GetNearestShareRide()
			{
				GetShareRideRequest req = Api.CreateRequest<GetShareRideRequest> ("GET");
				req.AddParam ("take", 1);
				req.AddParam ("status", 0);
				req.AddParam ("userId",RuntimeData.user.info.userId); 
				req.AddParam ("order", "asc");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.shareRideInfos;
				}else {
					Debug.LogError ($"Can't get time: {req.ErrorMessage}");
					return null;	
				}
			}

			/// <summary>
			/// Array counterpart of GetTraningBestResult. It sends the same courseId filter through
			/// a separate request type.
			/// </summary>
			public static async UniTask<ResultGame[]> GetTraningBestResults(int courseId)
			{
				GetBestResultsRequest req = Api.CreateRequest<GetBestResultsRequest> ("GET");
				req.AddParam ("courseId", courseId);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.result;
				} else {
					Debug.LogError ($"Can't get best results: {req.ErrorMessage}");
					return null;
				}
			}
			
			
		}	
	}
}
