/*
 * Reads and updates the signed-in user's profile, mail and friend data. GetUserInfo is the one
 * method that writes shared state, replacing RuntimeData.user.info. PutUserInfo and PutMailInfo
 * call it after a successful write so the stored info matches the server. Other methods return a
 * response field, true or false, or null on failure after logging; GetNumberOfMail returns -1.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using LucidSight.DI.Usage;
using UniRx.Async;
using Mirabo;
using Mirabo.Extensions;
using Newtonsoft.Json;
using Mirabo.VoiceCall;

namespace Networking
{
	public static partial class Api
	{
		public static partial class User
		{
			/// <summary>
			/// Requires RuntimeData.user to be non-null, since it assigns into that object's info
			/// field; Auth.Login sets the object before calling here. On success it logs the
			/// username with rich text formatting.
			/// </summary>
			public static async UniTask<bool> GetUserInfo()
			{
				GetUserInfoRequest req = Api.CreateRequest<GetUserInfoRequest> ("GET");
				await req.Send ();
				if (req.ErrorMessage == null) {
					Debug.Log (Extensions.RichText.Green("User Name:".Bold()) + " " + req.ResponseData.userInfo.username.Bold().DarkBlue());
					RuntimeData.user.info = req.ResponseData.userInfo;

					return true;
				} else {
					Debug.LogError ($"Can't Get User Info: {req.ErrorMessage}");
				}
				return false;
			}
			
			/// <summary>
			/// On failure it logs the transport error and shows it in a PopupOnlyOK popup. On
			/// success it awaits GetUserInfo, whose result does not change the true returned here.
			/// </summary>
			public static async UniTask<bool> PutUserInfo(PutUserInfoRequest.PutObject putData)
			{
				PutUserInfoRequest req = Api.CreateRequest<PutUserInfoRequest> ("PUT");
				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					await User.GetUserInfo ();
					return true;
				} else {
					Debug.LogError ($"Failed to put data!: {req.ErrorMessage}");
					UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", req.ErrorMessage);
					return false;
				}
			}

			/// <summary>
			/// Sends take and skip unchanged as query parameters. For example, take 20 with skip 40
			/// asks the server to skip 40 mails and return up to 20.
			/// </summary>
			public static async UniTask<Mail[]> GetMailInfo(int take, int skip)
			{
				GetMailRequest req = Api.CreateRequest<GetMailRequest> ("GET");
				req.AddParam ("take", take);
				req.AddParam ("skip", skip);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.mails;
				} else {
					Debug.LogError ($"Fail to get mailS!: {req.ErrorMessage}");
					return null;
				}
			}

			/// <summary>
			/// Appends the mail id to the path (for example, id 8 adds "8") and sends the body with
			/// PUT. It then reloads user info before returning true.
			/// </summary>
			public static async UniTask<bool> PutMailInfo(PutMailRequest.PutObject putData, int id)
			{
				PutMailRequest req = Api.CreateRequest<PutMailRequest> ("PUT");
				req.Path += $"{id}";
				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					await User.GetUserInfo ();
					return true;
				} else {
					Debug.LogError ($"Failed to put mail!: {req.ErrorMessage}");
					return false;
				}
			}
			public static async UniTask<friend []> GetFriendInfo()
			{
				GetFriendInfo req = Api.CreateRequest<GetFriendInfo> ("GET");

				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.friends;
				} else {
					Debug.LogError ($"Fail to get friends!: {req.ErrorMessage}");
					return null;
				}
			}
			public static async UniTask<friendRequestInfo[]> GetFriendRequest()
			{
				GetFriendRequest req = Api.CreateRequest<GetFriendRequest> ("GET");

				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.friendRequestInfos;
				} else {
					Debug.LogError ($"Fail to get friendRequests!: {req.ErrorMessage}");
					return null;
				}
			}
			public static async UniTask<friendInviteInfo[]> GetFriendInvite()
			{
				GetFriendInvite req = Api.CreateRequest<GetFriendInvite> ("GET");

				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.friendInviteInfos;
				} else {
					Debug.LogError ($"Fail to get friendRequests!: {req.ErrorMessage}");
					return null;
				}
			}

			/// <summary>
			/// Accept and deny each send their PutObject body with no path id. A failure only logs
			/// and returns false.
			/// </summary>
			public static async UniTask<bool> PutFriendAccept(PutFriendAccept.PutObject putData)
			{
				PutFriendAccept req = Api.CreateRequest<PutFriendAccept> ("PUT");

				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					Debug.LogError ($"Failed to accept friend!: {req.ErrorMessage}");
					return false;
				}
			}
			public static async UniTask<bool> PutFriendDeny(PutFriendDeny.PutObject putData)
			{
				PutFriendDeny req = Api.CreateRequest<PutFriendDeny> ("PUT");

				req.SetPostData (putData);
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					Debug.LogError ($"Failed to Deny friend!: {req.ErrorMessage}");
					return false;
				}
			}
			/// <summary>
			/// Appends the mail id directly to the path and returns the response's InviteInfo, or
			/// null.
			/// </summary>
			public static async UniTask<inviteInfo> GetInviteMail (int mailId)
			{
				GetInviteMail req = Api.CreateRequest<GetInviteMail> ("GET");
				req.Path += $"{mailId}";
				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.InviteInfo;
				} else {
					Debug.LogError ($"Failed to get invite mail!: {req.ErrorMessage}");
					return null;
				}
			}
			/// <summary>
			/// Passes the keyword unchanged as a query parameter. SearchPlayerId below reuses this
			/// request type without a keyword.
			/// </summary>
			public static async UniTask<UserInfo []> SearchPlayer(string keyword)
			{
				SearchPlayer req = Api.CreateRequest<SearchPlayer> ("GET");
				req.AddParam ("keyword", keyword);

				await req.Send ();

				if (req.ErrorMessage == null) {
					return req.ResponseData.friendsInfo;
				} else {
					Debug.LogError ($"Failed to search friend!: {req.ErrorMessage}");
						return null;
				}
                    
			}
			/// <summary>
			/// Looks up one user by appending the id to the path (for example, 42 adds "42").
			/// Returns a single UserInfo rather than an array.
			/// </summary>
			public static async UniTask<UserInfo> SearchPlayerById(int id)
			{
				SearchPlayerID req = Api.CreateRequest<SearchPlayerID> ("GET");
				req.Path +=$"{id}";

				await req.Send ();

				if (req.ErrorMessage == null) {
					return req.ResponseData.friendInfo;
				} else {
					Debug.LogError ($"Failed to search friend!: {req.ErrorMessage}");
						return null;
				}
                    
			}
			/// <summary>
			/// Unlike SearchPlayerById, this leaves the path attribute unchanged and returns the
			/// array form of the search response.
			/// </summary>
			public static async UniTask<UserInfo []> SearchPlayerId(int id)
			{
				SearchPlayer req = Api.CreateRequest<SearchPlayer> ("GET");
				// Sends the id argument as the id header.
				req.AddHeader ("id", $"{id}");

				await req.Send ();

				if (req.ErrorMessage == null) {
					return req.ResponseData.friendsInfo;
				} else {
					Debug.LogError ($"Failed to search friend!: {req.ErrorMessage}");
					return null;
				}
                    
			}
			/// <summary>
			/// Sends the friend request body with POST. The result only says whether the request
			/// succeeded.
			/// </summary>
			public static async UniTask<bool> SendFriendReqeust(SendFriendRequest.PostObject postData)
			{
				SendFriendRequest req = Api.CreateRequest<SendFriendRequest> ("POST");
				req.SetPostData (postData);

				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					Debug.LogError ($"Failed to send friend request!: {req.ErrorMessage}");
					return false;
				}
                    
			}

			/// <summary>
			/// Returns -1 on failure, which callers can tell apart from a real count of 0.
			/// </summary>
			public static async UniTask<int>  GetNumberOfMail()
			{
				MailCount req = Api.CreateRequest<MailCount> ("GET");

				await req.Send ();
				if (req.ErrorMessage == null) {
					return req.ResponseData.mailCount;
				} else {
					Debug.LogError ($"Failed to send count mail request!: {req.ErrorMessage}");
					return -1;
				}
                    
			}
		}
		
	}
}
