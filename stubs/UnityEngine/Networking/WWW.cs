// Stand-in for the legacy UnityEngine.WWW: a CustomYieldInstruction over a UnityWebRequest.
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest m_Request;
		public WWW(string url) { m_Request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET, new DownloadHandlerBuffer(), null); m_Request.SendWebRequest(); }
		public WWW(string url, WWWForm form) { m_Request = UnityWebRequest.Post(url, form); m_Request.SendWebRequest(); }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Request = new UnityWebRequest(url, postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData));
			if (headers != null) foreach (var h in headers) m_Request.SetRequestHeader(h.Key, h.Value);
			m_Request.SendWebRequest();
		}
		public override bool keepWaiting => !m_Request.isDone;
		public bool isDone => m_Request.isDone;
		public string url => m_Request.url;
		/// <summary>
		/// progress stays at 0 until the request is done and then jumps to 1. Unity's WWW reports
		/// the download fraction in between.
		/// </summary>
		public float progress => m_Request.isDone ? 1f : 0f;
		public string error => m_Request.isDone ? m_Request.error : null;
		public string text => m_Request.isDone ? m_Request.downloadHandler.text : "";
		public byte[] bytes => m_Request.isDone ? m_Request.downloadHandler.data : new byte[0];
		public Dictionary<string, string> responseHeaders => m_Request.GetResponseHeaders() ?? new Dictionary<string, string>();
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public AudioClip GetAudioClip() => GetAudioClip(true);
		// The file's bytes taken as samples at 44100 Hz: a clip as long as the file is big; nothing is decoded.
		public AudioClip GetAudioClip(bool threeD) => AudioClip.Create(System.IO.Path.GetFileNameWithoutExtension(url ?? ""), bytes.Length, 1, 44100, false);
		public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip(threeD);
		public static string EscapeURL(string s) => UnityWebRequest.EscapeURL(s);
		public static string UnEscapeURL(string s) => UnityWebRequest.UnEscapeURL(s);
		public void Dispose() => m_Request.Dispose();
	}
}
