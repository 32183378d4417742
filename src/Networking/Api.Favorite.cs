/*
 * Marks or unmarks a favorite on the server. Both public calls send the same body of target id and
 * type and differ only in the HTTP method, returning true on success.
 */
using UnityEngine;

namespace Networking
{
	public static partial class Api
	{
		public static partial class Favorite
		{
			public static async UniTask<bool> SetFavoriteCourse (int id, string type)
			{
				return await SendFavorite ("POST", id, type);
			}

			public static async UniTask<bool> DeleteFavoriteCourse (int id, string type)
			{
				return await SendFavorite ("DELETE", id, type);
			}

			static async UniTask<bool> SendFavorite (string method, int id, string type)
			{
				PostFavoriteRequest req = Api.CreateRequest<PostFavoriteRequest> (method);
				req.SetPostData (new PostFavoriteRequest.PostObject { TargetId = id, Type = type });
				await req.Send ();
				if (req.ErrorMessage == null) {
					return true;
				} else {
					// Send never throws, so a failed connection or HTTP error reaches the caller
					// only as this false.
					Debug.LogError ($"Can't {method} favorite {type} {id}: {req.ErrorMessage}");
					return false;
				}
			}
		}
	}
}
