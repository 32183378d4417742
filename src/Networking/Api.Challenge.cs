/*
 * Fetches the challenge list with one GET, passing take=100000 as the row limit. It caches the
 * result in RuntimeData.challenges and returns it. On failure it logs, returns null and leaves the
 * cache unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using LucidSight.DI.Usage;
using UniRx.Async;

namespace Networking
{
	public static partial class Api
	{
		public static partial class Challenge
		{
			public static async UniTask<ListChallenges> GetChallengeList()
			{
				GetListChallenge req = Api.CreateRequest<GetListChallenge> ("GET");
				req.AddParam ("take", 100000);
				await req.Send ();
				if (req.ErrorMessage == null) {
					RuntimeData.challenges = req.ResponseData.challenges;
					return req.ResponseData.challenges;
				} else {
					Debug.LogError ($"Can't Get Challenge List: {req.ErrorMessage}");
					return null;
				}
			}
		}
	}
}
