/*
 * Builds every request the Api partial classes use. CreateRequest takes an instance from
 * HttpClient and sets its method and address from the type's attributes. It initializes the
 * request with the given config or the shared Config, then adds the Authorization header when the
 * request requires it. Config is one static setting, so replacing it affects every later request.
 */
using UnityEngine;
using UnityEngine.Events;
using ExtraLinq;
using Newtonsoft.Json;

namespace Networking
{
	public static partial class Api
	{
		public static T CreateRequest<T> (string method = "GET", IRequestConfig config = null) where T : IRequest, new()
		{
			T request = HttpClient.CreateRequest<T> ();
			request.Method = method;
			request.Url = request.GetUrlAttribute ();
			if (request.Url.IsNullOrEmpty ()) {
				request.Path = request.GetPathAttribute ();
			}
			if(config != null) {
				request.InitializeRequest (config);
			}else {
				request.InitializeRequest (Config);
			}
			CreateBasicHeaders (request);
			return request;
		}

		//Head header
		static void CreateBasicHeaders (IRequest request)
		{
			if (request.IsAuthorize) {
				// The token comes from the shared Config even when CreateRequest received its own
				// config, and a null token becomes an empty header value.
				request.AddHeader ("Authorization", Config.Authorization ?? "");
			}
		}

		//Server config
		static IRequestConfig config = new ApiStreamingAssetsConfig ();

		public static IRequestConfig Config {
			get {
				return config;
			}
			set {
				config = value;
			}
		}

		/// <summary>
		/// Json.NET maps the statusCode and message keys onto these properties. The Customize,
		/// Event, Mission, Race, Rank, ShareRide and VoiceChat classes parse 403 bodies with this
		/// type.
		/// </summary>
		public class ForbiddenStatusCode
		{
			[JsonProperty ("statusCode")]
			public string StatusCode { get; set; }

			[JsonProperty ("message")]
			public string Message { get; set; }
		}
	}
}
