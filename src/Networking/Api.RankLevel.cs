/*
 * Fetches ranking-point data: one player's rank level and the full ranking list. Failures are
 * logged and turned into null or an empty array, so callers never see an exception.
 */
using UnityEngine;

namespace Networking
{
	public static partial class Api
	{
		public static partial class RankLevel
		{
			/// <summary>
			/// Null on failure.
			/// </summary>
			public static async UniTask<PlayerRankLevel> GetPlayerRankLevel (int userId)
			{
				GetPlayerRankLevelRequest req = Api.CreateRequest<GetPlayerRankLevelRequest> ("GET");
				// With the attribute's trailing slash, user 42 gives
				// api/ranking-point/rank-level/42.
				req.Path += $"{userId}";
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData?.rankLevel;
				} else {
					Debug.LogError ($"Can't get player rank level: {req.ErrorMessage}");
					return null;
				}
			}

			/// <summary>
			/// An empty array on failure.
			/// </summary>
			public static async UniTask<PlayerScore []> GetPlayerRankingScoreList ()
			{
				GetPlayerRankingScoreRequest req = Api.CreateRequest<GetPlayerRankingScoreRequest> ("GET");
				await req.Send ();
				// An empty 2xx body gives a blank response with null players, which also falls
				// back to the empty array.
				if (req.ErrorMessage == null && req.ResponseData?.players != null) {
					return req.ResponseData.players;
				} else {
					Debug.LogError ($"Can't get ranking score list: {req.ErrorMessage}");
					return new PlayerScore [0];
				}
			}
		}
	}
}
