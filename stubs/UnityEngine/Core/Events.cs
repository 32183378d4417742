// Stand-in for UnityEngine.Events: UnityEvent(<T..>) with runtime listeners and inspector-style persistent calls, UnityAction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

	[Serializable]
	public abstract class UnityEventBase
	{
		internal sealed class PersistentCall { public Object target; public string method; public object argument; public UnityEventCallState state = UnityEventCallState.RuntimeOnly; }
		[NonSerialized] internal List<PersistentCall> m_Persistent = new List<PersistentCall>();
		[NonSerialized] readonly List<Delegate> m_Runtime = new List<Delegate>();

		internal void AddRuntime(Delegate d) { if (d != null) m_Runtime.Add(d); }
		internal void RemoveRuntime(Delegate d) { int i = m_Runtime.LastIndexOf(d); if (i >= 0) m_Runtime.RemoveAt(i); }
		public void RemoveAllListeners() => m_Runtime.Clear();
		public int GetPersistentEventCount() => m_Persistent.Count;
		public string GetPersistentMethodName(int index) => m_Persistent[index].method;
		public Object GetPersistentTarget(int index) => m_Persistent[index].target;
		public void SetPersistentListenerState(int index, UnityEventCallState state) => m_Persistent[index].state = state;
		internal void AddPersistent(Object target, string method, object argument) => m_Persistent.Add(new PersistentCall { target = target, method = method, argument = argument });

		internal UnityEventBase CloneWith(Func<Object, Object> remap)
		{
			var c = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (var p in m_Persistent) c.m_Persistent.Add(new PersistentCall { target = remap(p.target), method = p.method, argument = p.argument, state = p.state });
			return c;
		}

		protected void InvokeAll(params object[] args)
		{
			foreach (var p in m_Persistent.ToList())
			{
				if (p.state == UnityEventCallState.Off || Object.IsNull(p.target)) continue;
				var ms = p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == p.method).ToList();
				// Here a persistent call picks its method by name and parameter count only. With
				// no stored argument it prefers an overload taking the event's arguments,
				// otherwise a one-parameter overload gets the stored argument, otherwise a
				// parameterless one is used. A name with no fitting overload is skipped silently.
				// Unity binds each persistent call to a stored argument mode and parameter types.
				var full = ms.FirstOrDefault(m => m.GetParameters().Length == args.Length && p.argument == null);
				try
				{
					if (full != null) full.Invoke(p.target, args);
					else if (p.argument != null && ms.FirstOrDefault(m => m.GetParameters().Length == 1) is MethodInfo one) one.Invoke(p.target, new[] { p.argument });
					else if (ms.FirstOrDefault(m => m.GetParameters().Length == 0) is MethodInfo zero) zero.Invoke(p.target, null);
				}
				catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
			}
			foreach (var d in m_Runtime.ToList())
			{
				try { d.DynamicInvoke(args.Length == 0 ? null : args); }
				catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => AddRuntime(call);
		public void RemoveListener(UnityAction call) => RemoveRuntime(call);
		public void Invoke() => InvokeAll();
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => AddRuntime(call);
		public void RemoveListener(UnityAction<T0> call) => RemoveRuntime(call);
		public void Invoke(T0 arg0) => InvokeAll(arg0);
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => AddRuntime(call);
		public void RemoveListener(UnityAction<T0, T1> call) => RemoveRuntime(call);
		public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) => AddRuntime(call);
		public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveRuntime(call);
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(arg0, arg1, arg2);
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> call) => AddRuntime(call);
		public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => RemoveRuntime(call);
		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) => InvokeAll(arg0, arg1, arg2, arg3);
	}
}
