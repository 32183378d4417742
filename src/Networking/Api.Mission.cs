/*
 * Reads the player's missions filtered by a status string and claims a mission reward by id. The
 * claim wraps the id in a PutObject body and returns (success, message). The message is the
 * server's text for a 403 and the transport error otherwise.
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
		public static partial class Mission
		{
			/// <summary>
			/// The status argument is passed unchanged as the status query parameter.
			/// </summary>
			public static async UniTask<MissionPlayer []> GetDailyMissionPlayer(string missionStatus)
			{
				GetUserMissions req = Api.CreateRequest<GetUserMissions> ("GET");
				req.AddParam ("status", missionStatus);
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log ("Got all the mission");
					return req.ResponseData.playerMissions;
				} else {
					Debug.LogError ($"Can't Get Daily Mission Player: {req.ErrorMessage}");
					return null;
				}
			}

			/// <summary>
			/// A 403 without a body gives (false, null). RuntimeData is not refreshed after a
			/// successful claim.
			/// </summary>
			public static async UniTask<Tuple<bool, string>> PutEarnMissionReward(int id)
			{
				PutEarnMissionRewardRequest req = Api.CreateRequest<PutEarnMissionRewardRequest> ("PUT");
				PutEarnMissionRewardRequest.PutObject putData = new PutEarnMissionRewardRequest.PutObject ();
				putData.Id = id;
				req.SetPostData (putData);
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
