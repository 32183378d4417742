/*
 * Fetches the sound list with one GET, logs its length, caches it in RuntimeData.soundAdmins and
 * returns it. On failure it logs, returns null and leaves the cache as it was.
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
		public static partial class SoundAd
		{
			public static async UniTask<SoundAdmin[]> GetSoundAdminList()
			{
				GetAudioRequest req = Api.CreateRequest<GetAudioRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					
					Debug.Log ($"BCD{req.ResponseData.sounds.Length}");
					RuntimeData.soundAdmins = req.ResponseData.sounds;
					return req.ResponseData.sounds;
				} else {
					Debug.LogError ($"Can't Get GetSoundAdminList: {req.ErrorMessage}");
					return null;
				}
			}
		}
	}
}
