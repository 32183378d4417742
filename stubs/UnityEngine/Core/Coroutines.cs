// Stand-in for Unity's coroutine scheduler, Invoke timers and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Method;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_StepFrame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Step has no case for this type, so it falls to the default branch and resumes on the next
	/// frame like a null yield, unlike Unity, which resumes after the fixed update.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_Until = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_Until < 0) m_Until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < m_Until) return true;
				m_Until = -1; return false;
			}
		}
		public override void Reset() => m_Until = -1;
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => !m_Predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => m_Predicate();
	}

	internal static partial class Engine
	{
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly object s_EndOfFrame = new object();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = method };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			co.m_StepFrame = Time.frameCount;
			co.m_Wait = null;
			// A routine that keeps finishing or entering nested enumerators stops after 10000 such
			// moves in one step and continues on a later frame; Unity has no such cap.
			for (int guard = 0; guard < 10000; guard++)
			{
				if (co.m_Done) return;
				var top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { Finish(co); return; }
					continue;
				}
				var cur = top.Current;
				switch (cur)
				{
					case null: return;
					case WaitForSeconds ws: co.m_Wait = ws; co.m_WaitUntil = Time.time + ws.m_Seconds; return;
					case WaitForEndOfFrame _: co.m_Wait = s_EndOfFrame; return;
					case Coroutine c: if (!c.m_Done) co.m_Wait = c; else continue; return;
					case AsyncOperation op: if (!op.isDone) co.m_Wait = op; else continue; return;
					case IEnumerator e: co.m_Stack.Push(e); continue;
					default: return;
				}
			}
		}
		static void Finish(Coroutine co) { co.m_Done = true; s_Coroutines.Remove(co); }
		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.m_Done) return false;
			if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) { Finish(co); return false; }
			switch (co.m_Wait)
			{
				case null: return !endOfFrame && co.m_StepFrame != Time.frameCount;
				case WaitForSeconds _: return !endOfFrame && Time.time >= co.m_WaitUntil;
				case Coroutine c: return c.m_Done;
				case AsyncOperation op: return op.isDone;
				default: return endOfFrame && co.m_Wait == s_EndOfFrame;
			}
		}
		internal static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in s_Coroutines.ToList())
				if (Ready(co, endOfFrame)) Step(co);
		}
		internal static void StopCoroutine(MonoBehaviour owner, Coroutine co) { if (co != null && co.m_Owner == owner) Finish(co); }
		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine) { foreach (var co in s_Coroutines.Where(c => c.m_Owner == owner && c.m_Routine == routine).ToList()) Finish(co); }
		internal static void StopCoroutine(MonoBehaviour owner, string method) { foreach (var co in s_Coroutines.Where(c => c.m_Owner == owner && c.m_Method == method).ToList()) Finish(co); }
		internal static void StopAllCoroutines(MonoBehaviour owner) { foreach (var co in s_Coroutines.Where(c => c.m_Owner == owner).ToList()) Finish(co); }

		// ---- Invoke / InvokeRepeating
		sealed class Invocation { public MonoBehaviour owner; public string method; public float time, rate; }
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			if (owner.m_Destroyed) return;
			s_Invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + Math.Max(0, time), rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) => s_Invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour owner, string method) => s_Invokes.Any(i => i.owner == owner && (method == null || i.method == method));
		internal static void RunInvokes()
		{
			foreach (var inv in s_Invokes.OrderBy(i => i.time).ToList())
			{
				if (!s_Invokes.Contains(inv) || Time.time < inv.time) continue;
				if (inv.owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
				if (inv.rate > 0) inv.time += inv.rate; else s_Invokes.Remove(inv);
				if (!inv.owner.m_GameObject.activeInHierarchy) continue;
				var m = FindMethod(inv.owner.GetType(), inv.method, null);
				if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
				else Invoke(m, inv.owner, null);
			}
		}
	}
}
