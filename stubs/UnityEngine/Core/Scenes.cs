// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode) and UnityEngine.AsyncOperation.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		internal float m_Progress;
		Action<AsyncOperation> m_Completed;
		public bool isDone => m_Done;
		public float progress => m_Done ? 1f : m_Progress;
		/// <summary>
		/// Stored only and never read here, while Unity uses priority to order queued asynchronous
		/// operations.
		/// </summary>
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed
		{
			add { if (m_Done) value?.Invoke(this); else m_Completed += value; }
			remove => m_Completed -= value;
		}
		internal void Complete()
		{
			if (m_Done) return;
			m_Done = true; m_Progress = 1f;
			var c = m_Completed; m_Completed = null;
			try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene : IEquatable<Scene>
	{
		readonly int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }
		public int handle => m_Handle;
		internal SceneManager.Info Info => SceneManager.InfoOf(m_Handle);
		public string name => Info?.name ?? "";
		/// <summary>
		/// Built from the scene name under Assets/Scenes, unlike Unity, which returns the scene
		/// asset's real path.
		/// </summary>
		public string path => Info?.name != null ? "Assets/Scenes/" + Info.name + ".unity" : "";
		public int buildIndex => Info?.buildIndex ?? -1;
		public bool isLoaded => Info?.loaded ?? false;
		public bool IsValid() => Info != null;
		public int rootCount => Engine.Roots(m_Handle).Count();
		public GameObject[] GetRootGameObjects() => Engine.Roots(m_Handle).ToArray();
		public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(Engine.Roots(m_Handle)); }
		public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
		public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
		public bool Equals(Scene o) => m_Handle == o.m_Handle;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => m_Handle;
	}

	public static class SceneManager
	{
		internal sealed class Info { public string name; public int buildIndex; public bool loaded; }
		internal const int DontDestroyHandle = 1;
		static readonly Dictionary<int, Info> s_Infos = new Dictionary<int, Info> { [DontDestroyHandle] = new Info { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true } };
		static readonly SortedDictionary<int, (string name, Action build)> s_Registry = new SortedDictionary<int, (string, Action)>();
		static int s_NextHandle = 2;
		internal static int s_ActiveHandle = NewHandle("", -1);
		static (int index, LoadSceneMode mode, AsyncOperation op)? s_Pending;

		internal static void Reset()
		{
			s_Pending = null;
			foreach (var p in s_Infos) if (p.Key != DontDestroyHandle) p.Value.loaded = false;
			s_ActiveHandle = NewHandle("", -1);
		}
		internal static Info InfoOf(int h) => s_Infos.TryGetValue(h, out var i) ? i : null;
		static int NewHandle(string name, int index) { int h = s_NextHandle++; s_Infos[h] = new Info { name = name, buildIndex = index, loaded = true }; return h; }

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static int sceneCount => s_Infos.Count(p => p.Key != DontDestroyHandle && p.Value.loaded);
		public static int sceneCountInBuildSettings => s_Registry.Count;
		public static Scene GetActiveScene() => new Scene(s_ActiveHandle);
		/// <summary>
		/// Any valid handle is accepted, even one whose scene is no longer loaded; Unity returns
		/// false for a scene that is not loaded.
		/// </summary>
		public static bool SetActiveScene(Scene scene) { if (!scene.IsValid()) return false; var old = GetActiveScene(); s_ActiveHandle = scene.handle; activeSceneChanged?.Invoke(old, scene); return true; }
		public static Scene GetSceneAt(int index) => new Scene(s_Infos.Where(p => p.Key != DontDestroyHandle && p.Value.loaded).ElementAt(index).Key);
		/// <summary>
		/// Only an exact name of a loaded scene matches here; Unity also accepts the scene's path.
		/// </summary>
		public static Scene GetSceneByName(string name) => new Scene(s_Infos.FirstOrDefault(p => p.Key != DontDestroyHandle && p.Value.loaded && p.Value.name == name).Key);
		public static Scene GetSceneByBuildIndex(int index) => new Scene(s_Infos.FirstOrDefault(p => p.Key != DontDestroyHandle && p.Value.loaded && p.Value.buildIndex == index).Key);

		internal static void Register(int buildIndex, string name, Action build) => s_Registry[buildIndex] = (name, build);
		static int IndexOf(string name)
		{
			foreach (var p in s_Registry) if (p.Value.name == name || name.EndsWith("/" + p.Value.name + ".unity") || name.EndsWith("/" + p.Value.name)) return p.Key;
			return -1;
		}

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(Check(IndexOf(sceneName), sceneName), mode);
		public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Request(Check(sceneBuildIndex, "#" + sceneBuildIndex), mode);
		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Request(Check(IndexOf(sceneName), sceneName), mode);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Request(Check(sceneBuildIndex, "#" + sceneBuildIndex), mode);
		public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(GetSceneByName(sceneName));
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(GetSceneByBuildIndex(sceneBuildIndex));
		public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(scene);

		static int Check(int index, string what)
		{
			if (!s_Registry.ContainsKey(index))
				Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return index;
		}
		static AsyncOperation Request(int index, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			if (!s_Registry.ContainsKey(index)) return null;
			// A newer request completes the earlier operation without building its scene, whereas
			// Unity's queued asynchronous loads each still take place.
			if (s_Pending != null) s_Pending.Value.op.Complete();
			s_Pending = (index, mode, op);
			return op;
		}
		static AsyncOperation Unload(Scene scene)
		{
			var op = new AsyncOperation();
			if (!scene.IsValid()) return null;
			// Unloading finishes at once and the operation is already done when returned; Unity
			// unloads over later frames and refuses to unload the last loaded scene.
			Engine.UnloadScene(scene.handle);
			scene.Info.loaded = false;
			sceneUnloaded?.Invoke(scene);
			op.Complete();
			return op;
		}

		// Runs at the end of a frame: a pending load takes effect now.
		internal static void ProcessPending()
		{
			if (s_Pending == null) return;
			var (index, mode, op) = s_Pending.Value;
			if (!op.allowSceneActivation) { op.m_Progress = 0.9f; return; }
			s_Pending = null;
			Build(index, mode);
			op.Complete();
		}
		internal static Scene Build(int index, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (var h in s_Infos.Where(p => p.Key != DontDestroyHandle && p.Value.loaded).Select(p => p.Key).ToList())
				{
					Engine.UnloadScene(h);
					s_Infos[h].loaded = false;
					sceneUnloaded?.Invoke(new Scene(h));
				}
			}
			var (name, build) = s_Registry[index];
			var old = GetActiveScene();
			int handle = NewHandle(name, index);
			if (mode == LoadSceneMode.Single) s_ActiveHandle = handle;
			var scene = new Scene(handle);
			int prev = s_ActiveHandle; s_ActiveHandle = handle;
			using (Engine.DeferAwake())
			{
				build?.Invoke();
				var roots = Engine.Roots(handle).ToList();
				var all = roots.SelectMany(Engine.Subtree).ToList();
				foreach (var r in roots) Engine.FillSerializedFields(r, all);
				if (mode == LoadSceneMode.Additive) s_ActiveHandle = prev;
				EngineHost.RaiseSceneBuilt(scene);
			}
			if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, scene);
			sceneLoaded?.Invoke(scene, mode);
			return scene;
		}
	}
}
