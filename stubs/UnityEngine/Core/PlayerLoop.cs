// Stand-in for UnityEngine.LowLevel (PlayerLoop, PlayerLoopSystem) and the UnityEngine.PlayerLoop phase markers.
using System;

namespace UnityEngine.LowLevel
{
	public struct PlayerLoopSystem
	{
		public delegate void UpdateFunction();
		public Type type;
		public PlayerLoopSystem[] subSystemList;
		public UpdateFunction updateDelegate;
		public IntPtr updateFunction;
		public IntPtr loopConditionFunction;
		public override string ToString() => type?.Name;
	}

	public static class PlayerLoop
	{
		static PlayerLoopSystem? s_Current;
		/// <summary>
		/// The systems built here carry only a type, with no update delegate or native function,
		/// and cover just a few of the phases and subsystems in Unity's default loop.
		/// </summary>
		public static PlayerLoopSystem GetDefaultPlayerLoop()
		{
			PlayerLoopSystem S(Type t) => new PlayerLoopSystem { type = t };
			PlayerLoopSystem Top(Type t, params Type[] subs) => new PlayerLoopSystem { type = t, subSystemList = Array.ConvertAll(subs, S) };
			return new PlayerLoopSystem
			{
				subSystemList = new[]
				{
					Top(typeof(UnityEngine.PlayerLoop.TimeUpdate), typeof(UnityEngine.PlayerLoop.TimeUpdate.WaitForLastPresentationAndUpdateTime)),
					Top(typeof(UnityEngine.PlayerLoop.Initialization), typeof(UnityEngine.PlayerLoop.Initialization.PlayerUpdateTime)),
					Top(typeof(UnityEngine.PlayerLoop.EarlyUpdate), typeof(UnityEngine.PlayerLoop.EarlyUpdate.UpdateInputManager), typeof(UnityEngine.PlayerLoop.EarlyUpdate.ExecuteMainThreadJobs), typeof(UnityEngine.PlayerLoop.EarlyUpdate.ScriptRunDelayedStartupFrame)),
					Top(typeof(UnityEngine.PlayerLoop.FixedUpdate), typeof(UnityEngine.PlayerLoop.FixedUpdate.ScriptRunBehaviourFixedUpdate)),
					Top(typeof(UnityEngine.PlayerLoop.PreUpdate), typeof(UnityEngine.PlayerLoop.PreUpdate.SendMouseEvents)),
					Top(typeof(UnityEngine.PlayerLoop.Update), typeof(UnityEngine.PlayerLoop.Update.ScriptRunBehaviourUpdate), typeof(UnityEngine.PlayerLoop.Update.ScriptRunDelayedTasks), typeof(UnityEngine.PlayerLoop.Update.ScriptRunDelayedDynamicFrameRate)),
					Top(typeof(UnityEngine.PlayerLoop.PreLateUpdate), typeof(UnityEngine.PlayerLoop.PreLateUpdate.ScriptRunBehaviourLateUpdate)),
					Top(typeof(UnityEngine.PlayerLoop.PostLateUpdate), typeof(UnityEngine.PlayerLoop.PostLateUpdate.PlayerUpdateCanvases), typeof(UnityEngine.PlayerLoop.PostLateUpdate.FinishFrameRendering)),
				}
			};
		}
		public static PlayerLoopSystem GetCurrentPlayerLoop() => s_Current ?? GetDefaultPlayerLoop();
		public static void SetPlayerLoop(PlayerLoopSystem loop) => s_Current = loop;
	}
}

namespace UnityEngine.PlayerLoop
{
	public struct TimeUpdate { public struct WaitForLastPresentationAndUpdateTime { } }
	public struct Initialization { public struct PlayerUpdateTime { } }
	public struct EarlyUpdate { public struct UpdateInputManager { } public struct ExecuteMainThreadJobs { } public struct ScriptRunDelayedStartupFrame { } }
	public struct FixedUpdate { public struct ScriptRunBehaviourFixedUpdate { } }
	public struct PreUpdate { public struct SendMouseEvents { } }
	public struct Update { public struct ScriptRunBehaviourUpdate { } public struct ScriptRunDelayedTasks { } public struct ScriptRunDelayedDynamicFrameRate { } }
	public struct PreLateUpdate { public struct ScriptRunBehaviourLateUpdate { } }
	public struct PostLateUpdate { public struct PlayerUpdateCanvases { } public struct FinishFrameRendering { } }
}
