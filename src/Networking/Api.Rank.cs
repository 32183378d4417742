/*
 * Loads ranking point data in two steps: a private count request, then a list request whose take
 * is that count. The public list methods therefore issue two GETs in sequence. The ranking point
 * conditions use the same pattern. The player's conditions come from a single GET, and a reward
 * claim fills the id into the request path.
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
		public static partial class Rank
		{
			/// <summary>
			/// Returns 0 on failure. The list request still goes out, with take=0, rather than
			/// being skipped.
			/// </summary>
			static async UniTask<int> GetRankingPointCount()
			{
				GetRankingPointCountRequest req = Api.CreateRequest<GetRankingPointCountRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.rankingPointCount;
				} else {
					Debug.LogError ($"Can't get ranking point count: {req.ErrorMessage}");
					return 0;
				}			
			}

			/// <summary>
			/// Caches the returned points in RuntimeData.rankingPoints before returning them. A
			/// failure leaves the cache as it was.
			/// </summary>
			static async UniTask<RankingPoint []> GetRankingPointList(int takeAmount)
			{
				GetRankingPointRequest req = Api.CreateRequest<GetRankingPointRequest> ("GET");
				req.AddParam ("take", takeAmount);
				await req.Send ();
				if (req.ErrorMessage == null) {
					RuntimeData.rankingPoints = req.ResponseData.rankingPoints;
					return req.ResponseData.rankingPoints;
				} else {
					Debug.LogError ($"Can't get ranking point List: {req.ErrorMessage}");
					return null;
				}			
			}

			/// <summary>
			/// Example: if the count request reports 37, the list request is sent with take=37.
			/// </summary>
			public static async UniTask<RankingPoint []> GetRankingPointList()
			{
				return await GetRankingPointList (await GetRankingPointCount ());
			}

			static async UniTask<int> GetRankingPointConditionCount()
			{
				GetRankingPointConditionCountRequest req = Api.CreateRequest<GetRankingPointConditionCountRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.count;
				} else {
					Debug.LogError ($"Can't get ranking point condition count: {req.ErrorMessage}");
					return 0;
				}			
			}

			/// <summary>
			/// Unlike the ranking point list, the condition models are returned without being
			/// cached in RuntimeData.
			/// </summary>
			static async UniTask<RankingPointConditionModel[]> GetRankPointConditionModelList(int takeAmount)
			{
				GetRankingPointConditionRequest req = Api.CreateRequest<GetRankingPointConditionRequest> ("GET");
				req.AddParam ("take", takeAmount);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.ranks;
				} else {
					Debug.LogError ($"Can't get ranking model List: {req.ErrorMessage}");
					return null;
				}			
			}

			public static async UniTask<RankingPointConditionModel[]> GetRankPointConditionModelList()
			{
				return await GetRankPointConditionModelList (await GetRankingPointConditionCount ());
			}

			public static async UniTask<PlayerRankingPointCondition[]> GetPlayerRankingPointList()
			{
				GetPlayerRankingPointConditionRequest req = Api.CreateRequest<GetPlayerRankingPointConditionRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.ranks;
				} else {
					Debug.LogError ($"Can't get player ranking point List: {req.ErrorMessage}");
					return null;
				}			
			}

			public static async UniTask<Tuple<bool, string>> PutEarnRewardRankingPoint(int id)
			{
				PutEarnRewardRankingPointConditionRequest req = Api.CreateRequest<PutEarnRewardRankingPointConditionRequest> ("PUT");
				// Treats the path attribute as a composite format string, so a {0} placeholder in
				// it becomes id; for example, id 5 replaces {0} with 5. A path without a
				// placeholder is left unchanged. No body is set.
				req.Path = String.Format (req.Path, id);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return new Tuple<bool, string> (true, null);
				} else {
					string forbiddenMsg = req.StatusCode == System.Net.HttpStatusCode.Forbidden && req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode> (req.Data).Message : null;
					string message = req.StatusCode == System.Net.HttpStatusCode.Forbidden ? forbiddenMsg : req.ErrorMessage;
					return new Tuple<bool, string> (false, message);
				}
			}
		}	
	}
}
