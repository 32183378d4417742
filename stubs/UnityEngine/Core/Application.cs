// Stand-in for UnityEngine.Application and PlayerPrefs: platform, paths, quit, OpenURL (printed and recorded), log events; prefs in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
	public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static bool s_QuitRequested;
		internal static readonly List<string> s_OpenedURLs = new List<string>();

		/// <summary>
		/// Fixed values: every call reports a focused Windows player outside the editor, on a local
		/// network, with Japanese as the system language, whatever the host is.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => false;
		public static bool isConsolePlatform => false;
		public static bool isFocused => true;
		public static bool runInBackground { get; set; } = true;
		public static int targetFrameRate { get; set; } = -1;
		public static string version => Environment.GetEnvironmentVariable("GAME_APP_VERSION") ?? "1.0.0";
		public static string productName => "Game";
		public static string companyName => "Company";
		public static string identifier => "com.company.game";
		public static string unityVersion => "2020.3.0f1";
		public static string absoluteURL => "";
		public static ApplicationInstallMode installMode => ApplicationInstallMode.Store;
		public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
		public static string streamingAssetsPath =>
			Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH") ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; } }
		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
				// Falls back to .game-persistent-data in the user's home folder and creates the
				// folder on every read, unlike Unity's per-company, per-product path.
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-persistent-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		public static event Action quitting;
		public static event Func<bool> wantsToQuit;
		public static event Action<bool> focusChanged;
		public static event Action lowMemory;
		public static event Action<string> deepLinkActivated;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		public static void Quit() => Quit(0);
		public static void Quit(int exitCode)
		{
			if (s_QuitRequested) return;
			if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
			s_QuitRequested = true;
			Engine.Broadcast("OnApplicationQuit", null);
			quitting?.Invoke();
			PlayerPrefs.Save();
			EngineHost.RaiseQuit();
		}
		/// <summary>
		/// Nothing is opened, unlike Unity; the URL is only printed and added to s_OpenedURLs.
		/// </summary>
		public static void OpenURL(string url) { s_OpenedURLs.Add(url); Console.Out.WriteLine("OpenURL: " + url); }
		public static bool CanStreamedLevelBeLoaded(string levelName) => true;
	}

	public static class PlayerPrefs
	{
		static string s_Path;
		static Dictionary<string, JToken> s_Values = new Dictionary<string, JToken>();
		static readonly object s_Lock = new object();

		static Dictionary<string, JToken> Values
		{
			get
			{
				var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				// Prefs live in PlayerPrefs.json under persistentDataPath instead of the platform
				// store, and they are read again whenever that path changes; a file that fails to
				// parse starts empty, with a warning.
				if (path != s_Path)
				{
					s_Path = path;
					s_Values = new Dictionary<string, JToken>();
					if (File.Exists(path))
						try { s_Values = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path)) ?? s_Values; }
						catch (Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
				}
				return s_Values;
			}
		}
		public static void SetInt(string key, int value) { lock (s_Lock) Values[key] = new JValue((long)value); }
		public static void SetFloat(string key, float value) { lock (s_Lock) Values[key] = new JValue((double)value); }
		public static void SetString(string key, string value) { lock (s_Lock) Values[key] = new JValue(value ?? ""); }
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) { lock (s_Lock) return Values.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? (int)(long)v : defaultValue; }
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) { lock (s_Lock) return Values.TryGetValue(key, out var v) && v.Type == JTokenType.Float ? (float)(double)v : defaultValue; }
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) { lock (s_Lock) return Values.TryGetValue(key, out var v) && v.Type == JTokenType.String ? (string)v : defaultValue; }
		public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (s_Lock) Values.Remove(key); }
		public static void DeleteAll() { lock (s_Lock) Values.Clear(); }
		public static void Save()
		{
			lock (s_Lock)
			{
				var v = Values;
				File.WriteAllText(s_Path, JsonConvert.SerializeObject(v, Formatting.Indented));
			}
		}
	}
}
