// Stand-in for 3D WebView by Vuplex (namespace Vuplex.WebView). There is no browser: LoadUrl only records
// the address and the blank page "finishes loading" at the next frame, so a sign-in or payment page never
// reaches its success address on its own.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
	public class EventArgs<T> : EventArgs
	{
		public readonly T Value;

		public EventArgs(T value) { Value = value; }
	}

	public enum ProgressChangeType
	{
		Started,
		Updated,
		Finished,
		Failed
	}

	public class ProgressChangedEventArgs : EventArgs
	{
		public readonly ProgressChangeType Type;
		public readonly float Progress;

		public ProgressChangedEventArgs(ProgressChangeType type, float progress)
		{
			Type = type;
			Progress = progress;
		}
	}

	public interface IWebView
	{
		string Url { get; }
		List<string> PageLoadScripts { get; }
		event EventHandler<EventArgs<string>> MessageEmitted;
		event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;
		void LoadUrl(string url);
		Task WaitForNextPageLoadToFinish();
	}

	// The desktop (Windows/macOS) web view.
	public class StandaloneWebView : IWebView
	{
		private readonly List<TaskCompletionSource<bool>> waiting = new List<TaskCompletionSource<bool>>();

		public string Url { get; private set; }
		// Scripts a page would run at each load; a blank page runs none.
		public List<string> PageLoadScripts { get; } = new List<string>();
		// A page would post messages from its script; a blank page posts none.
		public event EventHandler<EventArgs<string>> MessageEmitted { add { } remove { } }
		public event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;

		public void LoadUrl(string url)
		{
			Url = url;
			LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Started, 0f));
			WebViewFrames.Next(() =>
			{
				LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Finished, 1f));
				var done = waiting.ToArray();
				waiting.Clear();
				foreach (var source in done) source.TrySetResult(true);
			});
		}

		public Task WaitForNextPageLoadToFinish()
		{
			var source = new TaskCompletionSource<bool>();
			waiting.Add(source);
			return source.Task;
		}

		public static Task TerminateBrowserProcess() => Task.CompletedTask;
	}

	public static class Web
	{
		// No cookies or storage are kept, so there is nothing to clear.
		public static void ClearAllData() { }
	}

	public class CanvasWebViewPrefab : MonoBehaviour
	{
		private StandaloneWebView webView;

		public IWebView WebView => webView ??= new StandaloneWebView();

		public Task WaitUntilInitialized()
		{
			webView ??= new StandaloneWebView();
			return Task.CompletedTask;
		}
	}

	// Runs page-load completions at the next frame, whether or not the web view's object is active.
	internal class WebViewFrames : MonoBehaviour
	{
		private static WebViewFrames instance;
		private readonly List<Action> next = new List<Action>();

		public static void Next(Action action)
		{
			if (instance == null)
			{
				instance = new GameObject("WebViewFrames") { hideFlags = HideFlags.HideAndDontSave }.AddComponent<WebViewFrames>();
				DontDestroyOnLoad(instance.gameObject);
			}
			instance.next.Add(action);
		}

		private void Update()
		{
			var actions = next.ToArray();
			next.Clear();
			foreach (var action in actions) action();
		}
	}
}
