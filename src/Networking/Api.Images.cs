/*
 * Fetches the top display image infos with one GET and returns them, or logs the error and returns
 * null. Nothing is cached in RuntimeData.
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
		public static partial class Images
		{
			public static async UniTask<TopImageInfo[]> GetTopDisplay()
			{
				GetTopDisplayRequest req = Api.CreateRequest<GetTopDisplayRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.imageInfos;
				} else {
					Debug.LogError ($"Can't Get Top Display: {req.ErrorMessage}");
					return null;
				}
			}
		}
	}
}
