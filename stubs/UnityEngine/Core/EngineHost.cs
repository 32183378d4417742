// The seam between the host program (playing the Unity player's part) and the engine stand-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;
using UnityEngine.LowLevel;
using UnityEngine.SceneManagement;
using PL = UnityEngine.PlayerLoop;

namespace UnityEngine
{
	public static class EngineHost
	{
		static bool s_Initialized;
		internal static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<Func<bool>> s_Pollers = new List<Func<bool>>();
		internal static void AddPoller(Func<bool> p) { lock (s_Pollers) s_Pollers.Add(p); }
		static readonly MainThreadContext s_Context = new MainThreadContext();

		public static void RegisterScene(int buildIndex, string name, Action build) => SceneManager.Register(buildIndex, name, build);
		public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) => s_Prefabs[Normalize(resourcesPath)] = build;
		internal static string Normalize(string p) => (p ?? "").Replace('\\', '/').Trim('/');

		public static event Action<Scene> SceneBuilt;
		public static event Action Quit;
		public static bool QuitRequested => Application.s_QuitRequested;
		// The addresses Application.OpenURL was asked to open, oldest first (nothing is fetched).
		public static IReadOnlyList<string> OpenedURLs => Application.s_OpenedURLs;
		internal static void RaiseSceneBuilt(Scene s) => SceneBuilt?.Invoke(s);
		internal static void RaiseQuit() => Quit?.Invoke();

		public static IDisposable DeferAwake() => Engine.DeferAwake();
		public static void FillSerializedFields(GameObject root) => Engine.FillSerializedFields(root, root.m_IsAsset ? null : Engine.LiveObjects());
		public static IEnumerable<GameObject> AllLiveObjects() => Engine.LiveObjects();
		public static void PressKey(KeyCode key) => Input.Press(key);
		public static void MovePointer(Vector3 position, bool held, float scroll = 0) => Input.Pointer(position, held, scroll);
		// Inspector-wired callback (a persistent listener): survives Instantiate, its target remapped into the clone.
		public static void AddPersistentListener(UnityEventBase ev, Object target, string methodName, object argument = null) => ev.AddPersistent(target, methodName, argument);

		// Sets the main-thread context and runs [RuntimeInitializeOnLoadMethod]s; called by LoadFirstScene.
		public static void Initialize()
		{
			// Nothing clears s_Initialized, Reset included, so the [RuntimeInitializeOnLoadMethod]
			// methods run once per process, as they do once per player launch in Unity.
			if (s_Initialized) return;
			s_Initialized = true;
			s_Context.threadId = Environment.CurrentManagedThreadId;
			if (SynchronizationContext.Current == null) SynchronizationContext.SetSynchronizationContext(s_Context);
			RunInitializers(t => t != RuntimeInitializeLoadType.AfterSceneLoad);
		}

		public static void LoadFirstScene()
		{
			bool first = !s_Initialized;
			Initialize();
			SceneManager.Build(0, LoadSceneMode.Single);
			if (first) RunInitializers(t => t == RuntimeInitializeLoadType.AfterSceneLoad);
		}

		// Tests: destroys everything (DontDestroyOnLoad objects too), drops pending loads, coroutines, Invokes and
		// cached Resources, clears the quit flag and the opened addresses. Registered scenes/prefabs and the player loop stay. The calling
		// thread becomes the main thread, with the frame loop's context.
		public static void Reset()
		{
			s_Context.threadId = Environment.CurrentManagedThreadId;
			SynchronizationContext.SetSynchronizationContext(s_Context);
			Engine.Reset();
			SceneManager.Reset();
			Resources.Reset();
			lock (s_Pollers) s_Pollers.Clear();
			Application.s_QuitRequested = false;
			Application.s_OpenedURLs.Clear();
		}

		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			var loop = LowLevel.PlayerLoop.GetCurrentPlayerLoop();
			if (loop.subSystemList != null)
				foreach (var top in loop.subSystemList)
					if (top.subSystemList != null)
						foreach (var sub in top.subSystemList) RunSystem(sub);
			EndOfFrame();
		}

		static void RunSystem(PlayerLoopSystem s)
		{
			if (s.updateDelegate != null)
				try { s.updateDelegate(); } catch (Exception e) { Debug.LogException(e); }
			var t = s.type;
			if (t == typeof(PL.EarlyUpdate.ExecuteMainThreadJobs)) Poll();
			// Behaviours enabled since the last frame's Update start here, as in Unity, before the Update phase's awaits resume.
			else if (t == typeof(PL.EarlyUpdate.ScriptRunDelayedStartupFrame)) Engine.RunStarts();
			else if (t == typeof(PL.FixedUpdate.ScriptRunBehaviourFixedUpdate)) RunFixed();
			else if (t == typeof(PL.Update.ScriptRunBehaviourUpdate)) { Engine.RunStarts(); Engine.RunUpdate("Update"); }
			else if (t == typeof(PL.Update.ScriptRunDelayedTasks)) s_Context.Run();
			else if (t == typeof(PL.Update.ScriptRunDelayedDynamicFrameRate)) { Engine.RunInvokes(); Engine.RunCoroutines(false); }
			else if (t == typeof(PL.PreLateUpdate.ScriptRunBehaviourLateUpdate)) Engine.RunUpdate("LateUpdate");
			else if (t == typeof(PL.PostLateUpdate.FinishFrameRendering)) Engine.RunCoroutines(true);
			if (s.subSystemList != null) foreach (var c in s.subSystemList) RunSystem(c);
		}

		// Unity's fixed time step: as many FixedUpdate calls as fixedDeltaTime steps fit into the frame's time.
		static float s_FixedAccum;
		static void RunFixed()
		{
			s_FixedAccum += Time.deltaTime;
			float step = Time.fixedDeltaTime > 0 ? Time.fixedDeltaTime : 0.02f, delta = Time.s_Delta;
			int n = 0;
			// This stub runs at most 10 FixedUpdate steps in one frame and then throws away the
			// leftover time. Unity instead limits how much fixed-step time a frame catches up on
			// by Time.maximumDeltaTime.
			while (s_FixedAccum >= step && n++ < 10)
			{
				s_FixedAccum -= step;
				Time.s_Delta = step;
				try { Engine.RunUpdate("FixedUpdate"); } finally { Time.s_Delta = delta; }
			}
			if (n >= 10) s_FixedAccum = 0;
		}

		static void Poll()
		{
			List<Func<bool>> list;
			lock (s_Pollers) list = s_Pollers.ToList();
			foreach (var p in list)
			{
				bool done;
				try { done = p(); } catch (Exception e) { Debug.LogException(e); done = true; }
				if (done) lock (s_Pollers) s_Pollers.Remove(p);
			}
		}

		static void EndOfFrame()
		{
			Engine.ProcessDestroys(false);
			SceneManager.ProcessPending();
			Engine.ProcessDestroys(false);
		}

		static void RunInitializers(Func<RuntimeInitializeLoadType, bool> which)
		{
			var order = new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded, RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad, RuntimeInitializeLoadType.AfterSceneLoad };
			var methods = new List<(RuntimeInitializeLoadType, MethodInfo)>();
			foreach (var a in Assemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (var t in types)
					foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute at && which(at.loadType) && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
							methods.Add((at.loadType, m));
			}
			foreach (var (_, m) in methods.OrderBy(x => Array.IndexOf(order, x.Item1)))
				try { m.Invoke(null, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}
		static IEnumerable<Assembly> Assemblies()
		{
			var seen = new Dictionary<string, Assembly>();
			var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			if (Assembly.GetEntryAssembly() is Assembly entry) queue.Enqueue(entry);
			var engine = typeof(Object).Assembly.GetName().Name;
			while (queue.Count > 0)
			{
				var a = queue.Dequeue();
				if (a.IsDynamic || seen.ContainsKey(a.FullName)) continue;
				seen[a.FullName] = a;
				foreach (var r in a.GetReferencedAssemblies())
				{
					if (seen.ContainsKey(r.FullName) || r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft") || r.Name == "netstandard" || r.Name == "mscorlib") continue;
					try { queue.Enqueue(Assembly.Load(r)); } catch { }
				}
			}
			return seen.Values.Where(a => a.GetName().Name == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine)).ToList();
		}

		// Unity's main-thread SynchronizationContext: awaits resume on the frame loop.
		sealed class MainThreadContext : SynchronizationContext
		{
			internal int threadId;
			readonly ConcurrentQueue<(SendOrPostCallback, object)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
			public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state));
			public override void Send(SendOrPostCallback d, object state)
			{
				if (Environment.CurrentManagedThreadId == threadId) { d(state); return; }
				using (var done = new ManualResetEventSlim())
				{
					m_Queue.Enqueue((s => { try { d(s); } finally { done.Set(); } }, state));
					done.Wait();
				}
			}
			public override SynchronizationContext CreateCopy() => this;
			internal void Run()
			{
				int n = m_Queue.Count;
				while (n-- > 0 && m_Queue.TryDequeue(out var item))
					try { item.Item1(item.Item2); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
