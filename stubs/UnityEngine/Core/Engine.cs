// Stand-in for the Unity player's native core: object registry, life cycle, coroutines, Invoke, destroy and clone rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static partial class Engine
	{
		const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
		static readonly List<(Object obj, float time)> s_PendingDestroy = new List<(Object, float)>();
		static int s_AssetDepth, s_DeferDepth, s_Suspend;

		internal static bool BuildingAsset => s_AssetDepth > 0;
		internal static IDisposable AssetBuild() { s_AssetDepth++; return new Scope(() => s_AssetDepth--); }
		internal static IDisposable DeferAwake()
		{
			s_DeferDepth++;
			return new Scope(() =>
			{
				if (--s_DeferDepth > 0) return;
				while (s_Deferred.Count > 0)
				{
					var list = s_Deferred.ToList(); s_Deferred.Clear();
					foreach (var mb in list) Wake(mb);
				}
			});
		}
		sealed class Scope : IDisposable { Action a; public Scope(Action a) { this.a = a; } public void Dispose() { var x = a; a = null; x?.Invoke(); } }

		// ---- registry and hierarchy
		internal static void Attach(GameObject go, Transform t) { t.m_GameObject = go; go.m_Transform = t; go.m_Components.Add(t); }
		internal static void Register(GameObject go) => s_Objects.Add(go);
		internal static IEnumerable<GameObject> LiveObjects() => s_Objects.Where(g => !g.m_Destroyed).ToList();
		internal static GameObject RootOf(GameObject go) => go.m_Transform.root.gameObject;
		internal static IEnumerable<GameObject> Roots(int sceneHandle) => s_Objects.Where(g => !g.m_Destroyed && g.m_Transform.m_Parent == null && g.m_SceneHandle == sceneHandle).ToList();
		internal static int RootIndex(Transform t) => Roots(t.gameObject.m_SceneHandle).ToList().IndexOf(t.gameObject);
		internal static void SetRootIndex(Transform t, int index)
		{
			var go = t.gameObject; if (go.m_IsAsset) return;
			var roots = Roots(go.m_SceneHandle).Where(g => g != go).ToList();
			s_Objects.Remove(go);
			if (index < 0) index = 0;
			if (index >= roots.Count) s_Objects.Add(go); else s_Objects.Insert(s_Objects.IndexOf(roots[index]), go);
		}
		internal static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (var c in go.m_Transform.m_Children.ToList())
				foreach (var g in Subtree(c.gameObject)) yield return g;
		}
		static bool ActiveChain(GameObject g) { for (var t = g.m_Transform; t != null; t = t.m_Parent) if (!t.gameObject.m_ActiveSelf) return false; return !g.m_Destroyed; }
		static IEnumerable<GameObject> SubtreeFiltered(GameObject go, bool includeInactive)
		{
			if (!includeInactive && !go.m_ActiveSelf) yield break;
			yield return go;
			foreach (var c in go.m_Transform.m_Children.ToList())
				foreach (var g in SubtreeFiltered(c.gameObject, includeInactive)) yield return g;
		}
		internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
		{
			if (!includeInactive && !ActiveChain(go)) return Enumerable.Empty<Component>();
			return SubtreeFiltered(go, includeInactive).SelectMany(g => g.m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c))).ToList();
		}
		internal static IEnumerable<Component> InParent(GameObject go, Type type, bool includeInactive)
		{
			var r = new List<Component>();
			for (var t = go.m_Transform; t != null; t = t.m_Parent)
				if (includeInactive || ActiveChain(t.gameObject)) r.AddRange(t.gameObject.m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)));
			return r;
		}
		internal static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains('/'))
			{
				var parts = name.Trim('/').Split('/');
				foreach (var root in s_Objects.Where(g => !g.m_Destroyed && g.m_Transform.m_Parent == null && g.activeInHierarchy && g.name == parts[0]).ToList())
				{
					var t = parts.Length == 1 ? root.m_Transform : root.m_Transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				if (!name.StartsWith("/"))
					foreach (var g in s_Objects.Where(g => !g.m_Destroyed && g.activeInHierarchy && g.name == parts[0]).ToList())
					{
						var t = parts.Length == 1 ? g.m_Transform : g.m_Transform.Find(string.Join("/", parts.Skip(1)));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return s_Objects.FirstOrDefault(g => !g.m_Destroyed && g.activeInHierarchy && g.name == name);
		}
		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			var gos = s_Objects.Where(g => !g.m_Destroyed && (includeInactive || g.activeInHierarchy)).ToList();
			if (typeof(GameObject).IsAssignableFrom(type)) return gos.Cast<Object>().ToList();
			return gos.SelectMany(g => g.m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c))).Cast<Object>().ToList();
		}

		// ---- activity and life cycle
		internal static void SetActive(GameObject go, bool value)
		{
			if (go.m_ActiveSelf == value) return;
			bool was = go.activeInHierarchy;
			go.m_ActiveSelf = value;
			bool now = go.activeInHierarchy;
			if (was && !now) Deactivated(go);
			else if (!was && now) Activated(go);
		}
		internal static void Reparent(Transform t, Transform p)
		{
			if (t.m_Parent == p) return;
			var go = t.gameObject;
			bool was = go.activeInHierarchy;
			int scene = RootOf(go).m_SceneHandle;
			t.m_Parent?.m_Children.Remove(t);
			t.m_Parent = p;
			p?.m_Children.Add(t);
			if (p == null) go.m_SceneHandle = scene;
			bool now = go.activeInHierarchy;
			if (was && !now) Deactivated(go);
			else if (!was && now) Activated(go);
		}
		internal static void Activated(GameObject go)
		{
			if (s_Suspend > 0) return;
			var list = SubtreeFiltered(go, false).SelectMany(g => g.m_Components.OfType<MonoBehaviour>().ToList()).ToList();
			foreach (var mb in list) { if (s_DeferDepth > 0) s_Deferred.Add(mb); else Wake(mb); }
		}
		static void Deactivated(GameObject go)
		{
			var list = Subtree(go).SelectMany(g => g.m_Components.OfType<MonoBehaviour>().ToList()).ToList();
			foreach (var mb in list)
			{
				StopAllCoroutines(mb);
				if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
			}
		}
		static void Wake(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) return;
			if (!mb.m_Awoken) { mb.m_Awoken = true; s_Behaviours.Add(mb); Call(mb, "Awake"); }
			if (!mb.m_Destroyed && mb.m_Enabled && !mb.m_OnEnabled && mb.m_GameObject.activeInHierarchy) { mb.m_OnEnabled = true; Call(mb, "OnEnable"); }
		}
		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.m_Enabled == value) return;
			b.m_Enabled = value;
			if (!(b is MonoBehaviour mb) || mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy || s_Suspend > 0) return;
			if (value)
			{
				if (mb.m_Awoken) { if (!mb.m_OnEnabled) { mb.m_OnEnabled = true; Call(mb, "OnEnable"); } }
				else if (s_DeferDepth == 0) Wake(mb);
			}
			else if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
		}
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent: '" + type + "' is not a concrete Component"); return null; }
			if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) return ToRectTransform(go);
			if (typeof(Transform).IsAssignableFrom(type)) return go.m_Transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddComponent(go, req);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (c is MonoBehaviour mb && go.activeInHierarchy && s_Suspend == 0) { if (s_DeferDepth > 0) s_Deferred.Add(mb); else Wake(mb); }
			return c;
		}

		// Unity swaps a GameObject's Transform for a RectTransform when one is added.
		static RectTransform ToRectTransform(GameObject go)
		{
			var old = go.m_Transform; var rt = new RectTransform();
			rt.m_GameObject = go;
			rt.m_LocalPosition = old.m_LocalPosition; rt.m_LocalRotation = old.m_LocalRotation; rt.m_LocalScale = old.m_LocalScale;
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			rt.m_Children.AddRange(old.m_Children);
			foreach (var c in rt.m_Children) c.m_Parent = rt;
			old.m_Children.Clear();
			go.m_Components[go.m_Components.IndexOf(old)] = rt;
			go.m_Transform = rt;
			old.m_Destroyed = true;
			return rt;
		}

		// ---- messages
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, object arg)
		{
			for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				var ms = t.GetMethods(Inst).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToList();
				var m0 = ms.FirstOrDefault(m => m.GetParameters().Length == (arg == null ? 0 : 1)) ?? ms.FirstOrDefault(m => m.GetParameters().Length <= 1);
				if (m0 != null) return m0;
			}
			return null;
		}
		static MethodInfo Message(Type type, string name)
		{
			if (!s_Methods.TryGetValue((type, name), out var m))
			{
				m = null;
				for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
					m = t.GetMethod(name, Inst, null, Type.EmptyTypes, null);
				s_Methods[(type, name)] = m;
			}
			return m;
		}
		internal static void Call(MonoBehaviour mb, string name)
		{
			var m = Message(mb.GetType(), name);
			if (m == null) return;
			var r = Invoke(m, mb, null);
			if (r is IEnumerator e && !mb.m_Destroyed) StartCoroutine(mb, e, null);
		}
		internal static void CallWithArg(MonoBehaviour mb, string name, object arg)
		{
			var m = FindMethod(mb.GetType(), name, arg);
			if (m != null) Invoke(m, mb, m.GetParameters().Length == 0 ? null : new[] { arg });
		}
		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}
		internal static void SendMessage(GameObject go, string name, object value)
		{
			foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToList())
				if (!mb.m_Destroyed) CallWithArg(mb, name, value);
		}
		internal static void Broadcast(string name, object arg)
		{
			foreach (var mb in s_Behaviours.ToList())
				if (!mb.m_Destroyed && mb.m_Awoken) { if (arg == null) Call(mb, name); else CallWithArg(mb, name, arg); }
		}

		// ---- destroy
		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_PendingDestroy.Add((obj, Time.time + t));
		}
		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			switch (obj)
			{
				case GameObject go: DestroyGameObject(go); break;
				case Transform t: Debug.LogError("Destroying the transform component is not allowed."); break;
				case Component c: DestroyComponent(c); break;
				case ScriptableObject so:
					if (so.m_Awoken) { CallSO(so, "OnDisable"); CallSO(so, "OnDestroy"); }
					so.m_Destroyed = true; break;
				default: obj.m_Destroyed = true; break;
			}
		}
		static void DestroyGameObject(GameObject go)
		{
			var all = Subtree(go).ToList();
			var mbs = all.SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList();
			foreach (var mb in mbs)
			{
				StopAllCoroutines(mb); CancelInvoke(mb, null);
				if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
			}
			foreach (var mb in mbs) if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
			go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
			foreach (var g in all)
			{
				foreach (var c in g.m_Components) c.m_Destroyed = true;
				g.m_Destroyed = true;
				s_Objects.Remove(g);
			}
		}
		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				StopAllCoroutines(mb); CancelInvoke(mb, null);
				if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
				if (mb.m_Awoken) Call(mb, "OnDestroy");
			}
			c.m_Destroyed = true;
			c.m_GameObject?.m_Components.Remove(c);
		}
		static void CallSO(ScriptableObject so, string name)
		{
			for (var t = so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				var m = t.GetMethod(name, Inst, null, Type.EmptyTypes, null);
				if (m != null) { Invoke(m, so, null); return; }
			}
		}
		internal static void InitScriptableObject(ScriptableObject so)
		{
			if (BuildingAsset && s_Suspend > 0) return;
			so.m_Awoken = true; CallSO(so, "Awake"); CallSO(so, "OnEnable");
		}
		internal static void ProcessDestroys(bool all)
		{
			for (int guard = 0; guard < 16 && s_PendingDestroy.Count > 0; guard++)
			{
				var now = Time.time;
				var due = s_PendingDestroy.Where(p => all || p.time <= now).ToList();
				if (due.Count == 0) break;
				s_PendingDestroy.RemoveAll(p => due.Contains(p));
				foreach (var p in due) DestroyNow(p.obj);
			}
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}
		internal static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			RootOf(go).m_SceneHandle = SceneManager.DontDestroyHandle;
		}
		internal static void UnloadScene(int handle)
		{
			foreach (var root in Roots(handle)) DestroyGameObject(root);
			s_PendingDestroy.RemoveAll(p => Object.IsNull(p.obj));
		}
		internal static int ActiveSceneHandle => SceneManager.s_ActiveHandle;

		// ---- the frame's script phases
		internal static void RunStarts()
		{
			foreach (var mb in s_Behaviours.ToList())
				if (!mb.m_Destroyed && mb.m_OnEnabled && !mb.m_Started) { mb.m_Started = true; Call(mb, "Start"); }
		}
		internal static void RunUpdate(string name)
		{
			// Behaviours run in the order Wake added them to s_Behaviours, with no script
			// execution order settings consulted, unlike Unity, which honours those settings.
			foreach (var mb in s_Behaviours.ToList())
				if (!mb.m_Destroyed && mb.m_OnEnabled && mb.m_Started) Call(mb, name);
		}
		// Back to an empty world (tests): every object goes, DontDestroyOnLoad ones too; timers, coroutines and pending work are dropped.
		internal static void Reset()
		{
			foreach (var root in s_Objects.Where(g => !g.m_Destroyed && g.m_Transform.m_Parent == null).ToList()) DestroyNow(root);
			s_Objects.Clear(); s_Behaviours.Clear(); s_Deferred.Clear(); s_PendingDestroy.Clear();
			s_Coroutines.Clear(); s_Invokes.Clear(); s_DeferDepth = 0;
		}
	}
}
