using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Networking
{
	/// <summary>
	/// Reads the server addresses from StreamingAssets/api_config.json: "domain" is the REST server,
	/// the other keys are the addresses the game would otherwise hard-code (voice chat, assets,
	/// update downloads, room server). The environment variable GAME_API_CONFIG names another
	/// settings file to read instead (tests point the game at their own server with it).
	/// </summary>
	public class ApiStreamingAssetsConfig : ApiConfig
	{
		public const string FileName = "api_config.json";

		static JObject settings;

		public ApiStreamingAssetsConfig ()
		{
			Domain = Get ("domain");
		}

		/// <summary>
		/// The value of a key in the settings file; a missing key gives the REST server's domain,
		/// so nothing is sent to a host the settings do not name.
		/// </summary>
		public static string Get (string key)
		{
			if (settings == null) {
				var path = System.Environment.GetEnvironmentVariable ("GAME_API_CONFIG");
				if (string.IsNullOrEmpty (path)) {
					path = System.IO.Path.Combine (Application.streamingAssetsPath, FileName);
				}
				settings = File.Exists (path) ? JObject.Parse (File.ReadAllText (path)) : new JObject ();
			}
			var value = (string)settings [key];
			if (value == null && key != "domain") {
				return Get ("domain");
			}
			return value ?? "http://127.0.0.1:5080/";
		}
	}
}
