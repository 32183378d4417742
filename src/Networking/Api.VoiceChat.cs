/*
 * Creates a voice chat room on a domain read from the voiceChatDomain streaming-assets setting,
 * passing a new ApiConfig to CreateRequest instead of using the shared Api.Config. The
 * Authorization header still comes from Api.Config. Failures return the server's message for a
 * 403, or null if there is no body, and the transport error otherwise.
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
		public static partial class VoiceChat
		{
			public static async UniTask<Tuple<bool, string>> RegisterVoiceChatRoom(PostCreateVoiceChatRoomRequest.PostObject postData)
			{
				PostCreateVoiceChatRoomRequest req = Api.CreateRequest<PostCreateVoiceChatRoomRequest> ("POST", new ApiConfig {
					Domain = ApiStreamingAssetsConfig.Get ("voiceChatDomain")
				});
				req.SetPostData (postData);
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
