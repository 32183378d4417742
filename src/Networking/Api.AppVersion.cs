/*
 * Asks the server for app version info for this build's environment and platform. One call asks
 * for the latest entry and the other for a given asset version. Both send the same GET with two
 * fixed query parameters. Only the latest lookup also stores its result in RuntimeData.appVersion.
 * On failure each logs the error and returns null.
 */
using System;
using UnityEngine;
using UniRx.Async;
using AddressableUtils.Preset;

namespace Networking
{
	public static partial class Api
	{
		public static partial class AppVersion
		{
			public static async UniTask<WELVOVEX.AppVersionInfo> GetAppVersionInfoLatest()
			{
				GetAppVersionInfoRequest req = Api.CreateRequest<GetAppVersionInfoRequest> ("GET");
				req.AddParam ("environment", AddressableManager.BuildInfo.Environment);
				req.AddParam ("platform", Application.platform.ToPlatformString ());
				await req.Send ();
				if (req.ErrorMessage == null) {
					RuntimeData.appVersion = req.ResponseData.appVersion;
					return req.ResponseData.appVersion;
				} else {
					Debug.LogError ($"Can't get appversion: {req.ErrorMessage}");
					return null;
				}
			}

			/// <summary>
			/// Unlike GetAppVersionInfoLatest, this adds an assetVersion filter and leaves
			/// RuntimeData.appVersion untouched.
			/// </summary>
			public static async UniTask<WELVOVEX.AppVersionInfo> GetAppVersionInfo(string assetVersion)
			{
				GetAppVersionInfoRequest req = Api.CreateRequest<GetAppVersionInfoRequest> ("GET");
				req.AddParam ("environment", AddressableManager.BuildInfo.Environment);
				req.AddParam ("platform", Application.platform.ToPlatformString ());
				req.AddParam ("assetVersion", assetVersion);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.appVersion;
				} else {
					Debug.LogError ($"Can't get appversion: {req.ErrorMessage}");
					return null;
				}
			}
		}
	}
}
