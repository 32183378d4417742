using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Networking.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Networking
{
	/// <summary>
	/// Holds what every request shares whatever its types, so one subscription hears all server
	/// errors.
	/// </summary>
	public abstract class RequestBase
	{
		public const string CannotConnect = "Cannot connect to destination host";

		/// <summary>
		/// Raised on every failed request: code 0 when nothing answers, else the HTTP status, with
		/// "HTTP/1.1 {code} {reason}" and the server's message.
		/// </summary>
		public static event Action<int, string> OnServerError;

		/// <summary>
		/// A handler that throws is logged, so Send still never throws.
		/// </summary>
		protected static void RaiseServerError (int code, string message)
		{
			try {
				OnServerError?.Invoke (code, message);
			} catch (Exception e) {
				Debug.LogException (e);
			}
		}
	}

	/// <summary>
	/// One REST call: TPost is sent as JSON, the body is read back as TResponse.
	/// </summary>
	public class RequestBase<TPost, TResponse> : RequestBase, IRequest
	{
		public string Method { get; set; } = "GET";
		public string Url { get; set; }
		public string Path { get; set; }

		public virtual bool IsAuthorize => false;

		/// <summary>
		/// The body text of the last answer, null when it was empty.
		/// </summary>
		public string Data { get; private set; }

		public TResponse ResponseData { get; private set; }

		/// <summary>
		/// Null exactly when the last answer was 2xx and its body could be read.
		/// </summary>
		public string ErrorMessage { get; private set; }

		/// <summary>
		/// The HTTP status, on success too; 0 when nothing answered.
		/// </summary>
		public int ErrorCode { get; private set; }

		public HttpStatusCode StatusCode { get; private set; }

		/// <summary>
		/// The whole body read as TResponse; requests whose answer is wrapped override this.
		/// </summary>
		public virtual TResponse DeserializeDataToResponseObject => JsonConvert.DeserializeObject<TResponse> (Data);

		string domain;
		string body;
		WWWForm form;
		readonly List<string> parameters = new List<string> ();
		readonly Dictionary<string, string> headers = new Dictionary<string, string> ();

		public void InitializeRequest (IRequestConfig config)
		{
			domain = config.Domain;
		}

		public void AddHeader (string name, string value)
		{
			headers [name] = value;
		}

		/// <summary>
		/// The value goes into the query as it is given, without escaping.
		/// </summary>
		public void AddParam (string key, object value)
		{
			parameters.Add (key + "=" + value);
		}

		public void SetPostData (TPost postData)
		{
			body = JsonConvert.SerializeObject (postData);
		}

		public void SetWWWFromData (WWWForm formData)
		{
			form = formData;
		}

		public string GetPathAttribute ()
		{
			return ((PathAttribute)Attribute.GetCustomAttribute (GetType (), typeof (PathAttribute)))?.Path;
		}

		public string GetUrlAttribute ()
		{
			return ((UrlAttribute)Attribute.GetCustomAttribute (GetType (), typeof (UrlAttribute)))?.Url;
		}

		string FullUrl {
			get {
				var url = string.IsNullOrEmpty (Url) ? domain + Path : Url;
				return parameters.Count == 0 ? url : url + (url.Contains ("?") ? "&" : "?") + string.Join ("&", parameters);
			}
		}

		/// <summary>
		/// Sends the request on the frame loop and never throws: the outcome is in Data,
		/// StatusCode, ErrorCode, ErrorMessage and ResponseData.
		/// </summary>
		public async UniTask Send ()
		{
			Data = null;
			ResponseData = default;
			ErrorMessage = null;
			ErrorCode = 0;
			StatusCode = 0;
			try {
				using (var request = CreateWebRequest ()) {
					var operation = request.SendWebRequest ();
					await UniTask.WaitUntil (() => operation.isDone);
					ErrorCode = (int)request.responseCode;
					StatusCode = (HttpStatusCode)ErrorCode;
					var text = request.downloadHandler?.text;
					Data = string.IsNullOrEmpty (text) ? null : text;
				}
			} catch (Exception e) {
				Debug.LogWarning ($"{Method} {FullUrl}: {e.Message}");
				ErrorCode = 0;
				StatusCode = 0;
				Data = null;
			}

			if (ErrorCode == 0) {
				Fail (CannotConnect);
			} else if (ErrorCode < 200 || ErrorCode >= 300) {
				Fail ($"HTTP/1.1 {ErrorCode} {ReasonPhrase (ErrorCode)}{ServerMessage ()}");
			} else if (Data == null) {
				// An empty answer reads as a blank response object, so callers see empty fields.
				ResponseData = BlankResponse ();
			} else {
				try {
					ResponseData = DeserializeDataToResponseObject;
				} catch (Exception e) {
					Fail ($"JsonConvert: {typeof (TResponse).Name}: {e.Message}");
				}
			}
		}

		UnityWebRequest CreateWebRequest ()
		{
			UnityWebRequest request;
			if (form != null) {
				request = UnityWebRequest.Post (FullUrl, form);
				request.method = Method;
			} else {
				request = new UnityWebRequest (FullUrl, Method);
				if (body != null && Method != "GET") {
					request.uploadHandler = new UploadHandlerRaw (Encoding.UTF8.GetBytes (body));
					request.SetRequestHeader ("Content-Type", "application/json");
				}
				request.downloadHandler = new DownloadHandlerBuffer ();
			}
			foreach (var header in headers) {
				request.SetRequestHeader (header.Key, header.Value);
			}
			return request;
		}

		static TResponse BlankResponse ()
		{
			var type = typeof (TResponse);
			return type.IsClass && type.GetConstructor (Type.EmptyTypes) != null ? (TResponse)Activator.CreateInstance (type) : default;
		}

		void Fail (string message)
		{
			ErrorMessage = message;
			Debug.LogWarning ($"{Method} {FullUrl}: {message}");
			RaiseServerError (ErrorCode, message);
		}

		/// <summary>
		/// " " and the body's message when the server answered {statusCode, message}, else "".
		/// </summary>
		string ServerMessage ()
		{
			try {
				var message = Data == null ? null : (JObject.Parse (Data) ["message"]);
				if (message == null || message.Type == JTokenType.Null) {
					return "";
				}
				return " " + (message is JArray array ? string.Join (", ", array.Select (x => x.ToString ())) : message.ToString ());
			} catch (JsonException) {
				return "";
			}
		}

		static string ReasonPhrase (int code)
		{
			var name = ((HttpStatusCode)code).ToString ();
			return char.IsDigit (name [0]) ? "Unknown" : Regex.Replace (name, "(?<=[a-z])(?=[A-Z])", " ");
		}
	}
}
