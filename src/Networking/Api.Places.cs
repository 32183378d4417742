/*
 * Fetches the place list with one GET, using take=100000 as the row limit. It caches the result in
 * RuntimeData.listPlaces and returns it. On failure it logs, returns null and leaves the cache as
 * it was.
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
		public static partial class Places
		{
			public static async UniTask<ListPlace> GetPlaces()
			{
				GetPlaceInCourse req = Api.CreateRequest<GetPlaceInCourse> ("GET");
				req.AddParam ("take", 100000);
				await req.Send ();
				if (req.ErrorMessage == null) {
					RuntimeData.listPlaces = req.ResponseData.listPlace;
					return req.ResponseData.listPlace;
				} else {
					Debug.LogError ($"Can't Get GetImageHomeList: {req.ErrorMessage}");
					return null;
				}
			}
		}
	}
}
