/*
 * Fetches the home image list with one GET, logs its length, caches it in RuntimeData.imageHomes
 * and returns it. On failure it logs the error, returns null and leaves the cache as it was.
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
		public static partial class ImageH
		{
			public static async UniTask<ImageHome[]> GetImageHomeList()
			{
				GetImageListHome req = Api.CreateRequest<GetImageListHome> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					
					Debug.Log ($"BCD{req.ResponseData.imageHome.Length}");
					RuntimeData.imageHomes = req.ResponseData.imageHome;
					return req.ResponseData.imageHome;
				} else {
					Debug.LogError ($"Can't Get GetImageHomeList: {req.ErrorMessage}");
					return null;
				}
			}
		}
	}
}
