// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through System.Net.Http (file:// read from disk),
// completion observed on the main thread during a frame, errors worded like Unity's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
		public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		Dictionary<string, string> m_ResponseHeaders;
		CancellationTokenSource m_Cancel;
		UnityWebRequestAsyncOperation m_Op;
		bool m_Aborted;

		/// <summary>
		/// url, method and the other settings can still be changed here after SendWebRequest. Unity
		/// throws InvalidOperationException once the request has been sent.
		/// </summary>
		public string url { get; set; }
		public Uri uri { get => new Uri(url); set => url = value.AbsoluteUri; }
		public string method { get; set; } = kHttpVerbGET;
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		/// <summary>
		/// certificateHandler, redirectLimit and useHttpContinue are stored but never read in this
		/// stub, so HttpClient applies its own redirect and certificate rules. Unity applies these
		/// settings to the transfer.
		/// </summary>
		public CertificateHandler certificateHandler { get; set; }
		public int timeout { get; set; }
		public int redirectLimit { get; set; } = 32;
		public bool chunkedTransfer { get; set; }
		public bool useHttpContinue { get; set; } = true;
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool disposeUploadHandlerOnDispose { get; set; } = true;
		public bool disposeCertificateHandlerOnDispose { get; set; } = true;
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public Result result { get; private set; } = Result.InProgress;
		public bool isDone { get; private set; }
		public bool isNetworkError => result == Result.ConnectionError;
		public bool isHttpError => result == Result.ProtocolError;
		public bool isModifiable => m_Op == null;
		/// <summary>
		/// While the request is in flight, both progress values read 0 in this stub. Unity reports
		/// the share of bytes received or sent so far.
		/// </summary>
		public float downloadProgress => isDone ? 1f : m_Op == null ? -1f : 0f;
		public float uploadProgress => isDone ? 1f : m_Op == null ? -1f : 0f;
		public ulong downloadedBytes { get; private set; }
		public ulong uploadedBytes { get; private set; }

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(Uri uri) { this.uri = uri; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(Uri uri, string method) { this.uri = uri; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }
		public UnityWebRequest(Uri uri, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(uri.AbsoluteUri, method, downloadHandler, uploadHandler) { }

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		public static UnityWebRequest Get(Uri uri) => Get(uri.AbsoluteUri);
		public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
		public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
		public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });
		public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
		public static UnityWebRequest Post(string uri, string postData)
		{
			var body = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(EscapeURL(postData, Encoding.UTF8).Replace("%3d", "=").Replace("%26", "&"));
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" });
		}
		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData?.data) { contentType = formData?.ContentType ?? "application/x-www-form-urlencoded" });
			return r;
		}
		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			var f = new WWWForm(); if (formFields != null) foreach (var p in formFields) f.AddField(p.Key, p.Value);
			return Post(uri, f);
		}
		public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections) => Post(uri, multipartFormSections, GenerateBoundary());
		public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections, byte[] boundary)
		{
			var body = SerializeFormSections(multipartFormSections, boundary);
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = "multipart/form-data; boundary=" + Encoding.UTF8.GetString(boundary) });
		}
		public static UnityWebRequest Post(string uri, string postData, string contentType)
		{
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });
		}
		public static UnityWebRequest PostWwwForm(string uri, string form) => Post(uri, form);

		public static byte[] GenerateBoundary() { var r = new System.Random(); var b = new byte[40]; for (int i = 0; i < b.Length; i++) b[i] = (byte)"0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz"[r.Next(62)]; return b; }
		public static byte[] SerializeFormSections(List<IMultipartFormSection> sections, byte[] boundary)
		{
			var ms = new MemoryStream(); var b = Encoding.UTF8.GetString(boundary);
			void W(string s) { var x = Encoding.UTF8.GetBytes(s); ms.Write(x, 0, x.Length); }
			foreach (var s in sections ?? new List<IMultipartFormSection>())
			{
				W("--" + b + "\r\nContent-Disposition: form-data; name=\"" + s.sectionName + "\"" + (s.fileName != null ? "; filename=\"" + s.fileName + "\"" : "") + "\r\n");
				if (s.contentType != null) W("Content-Type: " + s.contentType + "\r\n");
				W("\r\n"); var d = s.sectionData ?? new byte[0]; ms.Write(d, 0, d.Length); W("\r\n");
			}
			W("--" + b + "--\r\n");
			return ms.ToArray();
		}
		public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
		/// <summary>
		/// The encoding argument is ignored here and in UnEscapeURL, so text is always handled as
		/// UTF-8. Unity escapes and unescapes with the encoding given.
		/// </summary>
		public static string EscapeURL(string s, Encoding e) => s == null ? null : WebUtility.UrlEncode(s).Replace("%2B", "%2b").ToLowerEscapes();
		public static string UnEscapeURL(string s) => s == null ? null : WebUtility.UrlDecode(s);
		public static string UnEscapeURL(string s, Encoding e) => UnEscapeURL(s);

		public void SetRequestHeader(string name, string value)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
			// This stub accepts headers at any time. Unity throws InvalidOperationException when a
			// header is set after the request has been sent.
			m_Headers[name] = value ?? throw new ArgumentException("Cannot set a Request header with a null value");
		}
		public string GetRequestHeader(string name) => m_Headers.TryGetValue(name, out var v) ? v : null;
		public string GetResponseHeader(string name) => m_ResponseHeaders != null && m_ResponseHeaders.TryGetValue(name, out var v) ? v : null;
		public Dictionary<string, string> GetResponseHeaders() => m_ResponseHeaders == null ? null : new Dictionary<string, string>(m_ResponseHeaders);

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
			m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
			m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
			var task = Run(m_Cancel.Token);
			EngineHost.AddPoller(() =>
			{
				if (!task.IsCompleted) return false;
				Finish(task);
				return true;
			});
			return m_Op;
		}
		public UnityWebRequestAsyncOperation Send() => SendWebRequest();

		sealed class Outcome { public long code; public byte[] body; public Dictionary<string, string> headers; public string error; public Result result; public string reason; }

		async Task<Outcome> Run(CancellationToken ct)
		{
			var o = new Outcome();
			try
			{
				if (!Uri.TryCreate(url, UriKind.Absolute, out var u)) { if (url != null && Path.IsPathRooted(url)) u = new Uri(Path.GetFullPath(url)); else { o.result = Result.ConnectionError; o.error = "Cannot resolve destination host"; return o; } }
				if (u.IsFile)
				{
					var p = u.LocalPath;
					if (!File.Exists(p)) { o.result = Result.ConnectionError; o.error = "Cannot connect to destination host"; return o; }
					o.body = await File.ReadAllBytesAsync(p, ct).ConfigureAwait(false);
					o.code = 0; o.result = Result.Success; return o;
				}
				if (u.Scheme != "http" && u.Scheme != "https") { o.result = Result.ConnectionError; o.error = "Cannot connect to destination host"; return o; }
				// Only loopback hosts are contacted here. Any other http or https host fails as a
				// ConnectionError with "Cannot resolve destination host", whereas Unity sends the
				// request over the network.
				if (!u.IsLoopback) { o.result = Result.ConnectionError; o.error = "Cannot resolve destination host"; return o; }
				var req = new HttpRequestMessage(new HttpMethod(method ?? "GET"), u);
				var data = uploadHandler?.data;
				if (data != null && data.Length > 0 || method == kHttpVerbPOST || method == kHttpVerbPUT) req.Content = new ByteArrayContent(data ?? new byte[0]);
				string ctype = m_Headers.TryGetValue("Content-Type", out var ch) ? ch : uploadHandler?.contentType;
				if (req.Content != null && ctype != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", ctype);
				foreach (var h in m_Headers)
				{
					if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (var resp = await s_Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
				{
					o.code = (long)resp.StatusCode;
					o.reason = resp.ReasonPhrase;
					o.headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (var h in resp.Headers.Concat(resp.Content.Headers)) o.headers[h.Key] = string.Join(", ", h.Value);
					o.body = await ReadBody(resp.Content, ct).ConfigureAwait(false);
					if (o.code >= 400) { o.result = Result.ProtocolError; o.error = "HTTP/1.1 " + o.code + " " + (string.IsNullOrEmpty(o.reason) ? ((HttpStatusCode)o.code).ToString() : o.reason); }
					else o.result = Result.Success;
				}
			}
			catch (OperationCanceledException) { o.result = Result.ConnectionError; o.error = m_Aborted ? "Request aborted" : "Request timeout"; }
			catch (HttpRequestException e) when (e.InnerException is System.Net.Sockets.SocketException se && se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound) { o.result = Result.ConnectionError; o.error = "Cannot resolve destination host"; }
			catch (HttpRequestException) { o.result = Result.ConnectionError; o.error = "Cannot connect to destination host"; }
			catch (IOException) { o.result = Result.ConnectionError; o.error = "Cannot connect to destination host"; }
			return o;
		}

		// The body in pieces, so that the operation's progress follows the bytes as they arrive.
		async Task<byte[]> ReadBody(HttpContent content, CancellationToken ct)
		{
			long total = content.Headers.ContentLength ?? 0;
			var body = new MemoryStream();
			using (var stream = await content.ReadAsStreamAsync(ct).ConfigureAwait(false))
			{
				var buffer = new byte[16384];
				int n;
				while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false)) > 0)
				{
					body.Write(buffer, 0, n);
					if (total > 0) m_Op.m_Progress = (float)body.Length / total;
				}
			}
			return body.ToArray();
		}

		void Finish(Task<Outcome> task)
		{
			var o = task.IsFaulted ? new Outcome { result = Result.ConnectionError, error = task.Exception?.InnerException?.Message ?? "Unknown Error" } : task.Result;
			if (isDone) return;
			responseCode = o.code;
			m_ResponseHeaders = o.headers;
			if (o.body != null)
			{
				uploadedBytes = (ulong)(uploadHandler?.data?.Length ?? 0);
				downloadedBytes = (ulong)o.body.Length;
				if (downloadHandler != null && !downloadHandler.Receive(o.body, this) && o.result == Result.Success)
				{ o.result = Result.DataProcessingError; o.error = downloadHandler.error ?? "Data Processing Error, see Download Handler error"; }
			}
			result = o.result;
			error = o.error;
			isDone = true;
			m_Op.Complete();
		}

		public void Abort()
		{
			if (isDone) return;
			m_Aborted = true;
			m_Cancel?.Cancel();
			if (m_Op == null) { isDone = true; result = Result.ConnectionError; error = "Request aborted"; }
		}
		/// <summary>
		/// disposeCertificateHandlerOnDispose is ignored, so the certificate handler is never
		/// disposed here. Unity disposes it when that flag is set.
		/// </summary>
		public void Dispose()
		{
			if (!isDone) { m_Aborted = true; m_Cancel?.Cancel(); }
			if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
			if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
		}
	}

	static class EscapeExtensions
	{
		// Unity's EscapeURL writes lower-case hex escapes.
		public static string ToLowerEscapes(this string s)
		{
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '%' && i + 2 < s.Length) { sb.Append('%').Append(char.ToLowerInvariant(s[i + 1])).Append(char.ToLowerInvariant(s[i + 2])); i += 2; }
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}
	}

	public class DownloadHandler : IDisposable
	{
		protected byte[] m_Data;
		public bool isDone { get; private set; }
		public string error { get; protected set; }
		public byte[] data => GetData();
		public string text => GetText();
		public byte[] nativeData => m_Data;
		internal bool Receive(byte[] body, UnityWebRequest request)
		{
			m_Data = body;
			bool ok = ReceiveAll(body, request);
			isDone = true;
			return ok;
		}
		protected virtual bool ReceiveAll(byte[] body, UnityWebRequest request) => true;
		protected virtual byte[] GetData() => m_Data;
		protected virtual string GetText() => m_Data == null ? "" : Encoding.UTF8.GetString(m_Data);
		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		readonly bool m_Readable = true;
		Texture2D m_Texture;
		public DownloadHandlerTexture() { }
		/// <summary>
		/// The readable flag is kept but never used, so the texture stays readable. Unity makes it
		/// non-readable when readable is false.
		/// </summary>
		public DownloadHandlerTexture(bool readable) { m_Readable = readable; }
		protected override bool ReceiveAll(byte[] body, UnityWebRequest request)
		{
			m_Texture = new Texture2D(2, 2);
			if (!m_Texture.LoadImage(body) && request.responseCode < 400) error = "Failed to decode texture";
			return true;
		}
		public Texture2D texture => m_Texture ??= new Texture2D(2, 2);
		public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
	}

	public sealed class DownloadHandlerFile : DownloadHandler
	{
		readonly string m_Path;
		/// <summary>
		/// removeFileOnAbort is never read in this stub. Unity deletes the partly written file on
		/// abort when it is set.
		/// </summary>
		public bool removeFileOnAbort { get; set; }
		public DownloadHandlerFile(string path) { m_Path = path; }
		/// <summary>
		/// append is ignored, and ReceiveAll always overwrites the file. Unity appends to an
		/// existing file when append is true.
		/// </summary>
		public DownloadHandlerFile(string path, bool append) { m_Path = path; }
		protected override bool ReceiveAll(byte[] body, UnityWebRequest request)
		{
			var dir = Path.GetDirectoryName(m_Path);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllBytes(m_Path, body);
			return true;
		}
		protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");
		protected override string GetText() => throw new NotSupportedException("String access is not supported");
	}

	public sealed class DownloadHandlerAudioClip : DownloadHandler
	{
		AudioClip m_Clip;
		public DownloadHandlerAudioClip(string url, AudioType audioType) { }
		public DownloadHandlerAudioClip(Uri uri, AudioType audioType) { }
		public bool streamAudio { get; set; }
		public bool compressed { get; set; }
		/// <summary>
		/// The url, the audio type and the downloaded bytes are all ignored, so audioClip is an
		/// empty clip of zero samples. Unity decodes the received audio.
		/// </summary>
		public AudioClip audioClip => m_Clip ??= AudioClip.Create("clip", 0, 1, 44100, false);
		public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] m_Data;
		public byte[] data => m_Data;
		public string contentType { get; set; }
		/// <summary>
		/// progress is fixed at 0 here. Unity reports the fraction of data uploaded.
		/// </summary>
		public float progress => 0f;
		public virtual void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_Data = data; }
	}

	public sealed class UploadHandlerFile : UploadHandler
	{
		/// <summary>
		/// The whole file is read when the handler is built, and a missing file becomes an empty
		/// body. Unity reads the file while the request is being sent.
		/// </summary>
		public UploadHandlerFile(string filePath) { m_Data = File.Exists(filePath) ? File.ReadAllBytes(filePath) : new byte[0]; }
	}

	public class CertificateHandler : IDisposable
	{
		protected virtual bool ValidateCertificate(byte[] certificateData) => false;
		public void Dispose() { }
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
		public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
		public static UnityWebRequest GetTexture(Uri uri) => GetTexture(uri.AbsoluteUri, false);
		public static UnityWebRequest GetTexture(Uri uri, bool nonReadable) => GetTexture(uri.AbsoluteUri, nonReadable);
	}

	public static class UnityWebRequestMultimedia
	{
		public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
		public static UnityWebRequest GetAudioClip(Uri uri, AudioType audioType) => GetAudioClip(uri.AbsoluteUri, audioType);
	}

	public interface IMultipartFormSection
	{
		string sectionName { get; }
		byte[] sectionData { get; }
		string fileName { get; }
		string contentType { get; }
	}

	public class MultipartFormDataSection : IMultipartFormSection
	{
		readonly string m_Name, m_ContentType; readonly byte[] m_Data;
		public MultipartFormDataSection(string name, byte[] data, string contentType) { m_Name = name; m_Data = data; m_ContentType = contentType; }
		public MultipartFormDataSection(string name, byte[] data) : this(name, data, null) { }
		public MultipartFormDataSection(byte[] data) : this(null, data, null) { }
		public MultipartFormDataSection(string name, string data, Encoding encoding, string contentType) : this(name, (encoding ?? Encoding.UTF8).GetBytes(data ?? ""), contentType ?? "text/plain; charset=" + (encoding ?? Encoding.UTF8).WebName) { }
		public MultipartFormDataSection(string name, string data, string contentType) : this(name, data, Encoding.UTF8, contentType) { }
		public MultipartFormDataSection(string name, string data) : this(name, data, Encoding.UTF8, null) { }
		public MultipartFormDataSection(string data) : this(null, data) { }
		public string sectionName => m_Name;
		public byte[] sectionData => m_Data;
		public string fileName => null;
		public string contentType => m_ContentType;
	}

	public class MultipartFormFileSection : IMultipartFormSection
	{
		readonly string m_Name, m_File, m_ContentType; readonly byte[] m_Data;
		public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType) { m_Name = name; m_Data = data; m_File = string.IsNullOrEmpty(fileName) ? "file.dat" : fileName; m_ContentType = contentType ?? "application/octet-stream"; }
		public MultipartFormFileSection(byte[] data) : this(null, data, null, null) { }
		public MultipartFormFileSection(string fileName, byte[] data) : this(null, data, fileName, null) { }
		public MultipartFormFileSection(string name, string data, Encoding dataEncoding, string fileName) : this(name, (dataEncoding ?? Encoding.UTF8).GetBytes(data ?? ""), fileName, "text/plain; charset=" + (dataEncoding ?? Encoding.UTF8).WebName) { }
		public string sectionName => m_Name;
		public byte[] sectionData => m_Data;
		public string fileName => m_File;
		public string contentType => m_ContentType;
	}
}

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<(string name, byte[] data, string file, string type)> m_Fields = new List<(string, byte[], string, string)>();
		readonly byte[] m_Boundary = Networking.UnityWebRequest.GenerateBoundary();
		bool m_Multipart;
		public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
		/// <summary>
		/// The charset named here is always utf-8 whatever e is, and the url-encoded body decodes
		/// the bytes as UTF-8. Unity names e's charset in the field's content type.
		/// </summary>
		public void AddField(string fieldName, string value, Encoding e) => m_Fields.Add((fieldName, e.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_Multipart = true;
			m_Fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}
		internal string ContentType => m_Multipart ? "multipart/form-data; boundary=\"" + Encoding.UTF8.GetString(m_Boundary) + "\"" : "application/x-www-form-urlencoded";
		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = ContentType };
		public byte[] data
		{
			get
			{
				if (m_Multipart)
					return Networking.UnityWebRequest.SerializeFormSections(m_Fields.Select(f => f.file != null ? (Networking.IMultipartFormSection)new Networking.MultipartFormFileSection(f.name, f.data, f.file, f.type) : new Networking.MultipartFormDataSection(f.name, f.data, f.type)).ToList(), m_Boundary);
				return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Networking.UnityWebRequest.EscapeURL(f.name) + "=" + Networking.UnityWebRequest.EscapeURL(Encoding.UTF8.GetString(f.data)))));
			}
		}
	}
}
