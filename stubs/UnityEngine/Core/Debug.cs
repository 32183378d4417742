// Stand-in for UnityEngine.Debug and the log types: prints to standard output with a prefix.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>
		/// Always true in this stub, unlike Unity, where it depends on whether the build is a
		/// development build.
		/// </summary>
		public static bool isDebugBuild => true;
		public static ILogger unityLogger { get; } = new Logger();
		public static void Log(object message) => Write(LogType.Log, message, null);
		public static void Log(object message, Object context) => Write(LogType.Log, message, context);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
		public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args), context);
		public static void LogWarning(object message) => Write(LogType.Warning, message, null);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
		public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), context);
		public static void LogError(object message) => Write(LogType.Error, message, null);
		public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
		public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args), context);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception, null);
		public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception, context);
		public static void LogAssertion(object message) => Write(LogType.Assert, message, null);
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
		public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message, null); }
		/// <summary>
		/// Break and the DrawLine and DrawRay overloads do nothing in this stub, unlike Unity,
		/// which pauses the editor or draws lines in the Scene view.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }

		static readonly object s_Lock = new object();
		[ThreadStatic] static bool t_InHandler;
		internal static void Write(LogType type, object message, Object context)
		{
			string text = message is Exception ex ? ex.GetType().FullName + ": " + ex.Message + "\n" + ex.StackTrace : message?.ToString() ?? "Null";
			string prefix = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : type == LogType.Assert ? "[Assert] " : "[Error] ";
			lock (s_Lock)
			{
				// Only logEnabled is checked; filterLogType is never applied, unlike Unity's
				// logger, which drops messages by type.
				if (!unityLogger.logEnabled) return;
				Console.Out.WriteLine(prefix + text);
			}
			if (t_InHandler) return;
			t_InHandler = true;
			try { Application.RaiseLog(message is Exception e2 ? e2.GetType().Name + ": " + e2.Message : text, message is Exception e3 ? e3.StackTrace ?? "" : "", type); }
			finally { t_InHandler = false; }
		}
	}

	public interface ILogger
	{
		bool logEnabled { get; set; }
		LogType filterLogType { get; set; }
		void Log(object message);
	}

	public class Logger : ILogger
	{
		public bool logEnabled { get; set; } = true;
		public LogType filterLogType { get; set; } = LogType.Log;
		public void Log(object message) => Debug.Log(message);
	}
}
