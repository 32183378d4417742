/*
 * Fetches the live video data with one GET and returns the response's Videos field. A failure
 * returns null without logging anything.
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
		public static partial class Live
		{
			public static async UniTask<liveData> GetLiveVideos()
			{
				GetLiveRequest req = Api.CreateRequest<GetLiveRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.Videos;
				} else {
					return null;
				}
			}
		}
	}
}
