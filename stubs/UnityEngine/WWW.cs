// Stand-in for the Unity engine: WWW, WWWForm and UnityWebRequest (real HTTP through HttpClient in the background)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	// One HTTP exchange run on a worker; the fields are read once done is set.
	internal sealed class HttpExchange {
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool doneFlag;
		public bool done { get { return doneFlag; } }
		public byte[] body = new byte[0];
		public string error;
		public long status;
		public bool networkError;
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

		public void Start(string url, string method, byte[] payload, IDictionary<string, string> headers, int timeoutSeconds) {
			Task.Run(async () => {
				try {
					if (timeoutSeconds > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
					if (url.StartsWith("file://")) { body = File.ReadAllBytes(new Uri(url).LocalPath); status = 200; return; }
					using (var request = new HttpRequestMessage(new HttpMethod(method), url)) {
						if (payload != null) request.Content = new ByteArrayContent(payload);
						foreach (var h in headers ?? new Dictionary<string, string>()) {
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) {
								if (request.Content == null) request.Content = new ByteArrayContent(new byte[0]);
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
						if (payload != null && request.Content.Headers.ContentType == null) request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
						using (var response = await client.SendAsync(request, cancel.Token)) {
							status = (long)response.StatusCode;
							body = await response.Content.ReadAsByteArrayAsync();
							foreach (var h in response.Headers.Concat(response.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
							if (!response.IsSuccessStatusCode) error = status + " " + response.ReasonPhrase;
						}
					}
				} catch (OperationCanceledException) {
					networkError = true; error = cancel.IsCancellationRequested ? "Request timeout" : "Request aborted";
				} catch (Exception e) {
					networkError = true; error = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message;
				} finally {
					doneFlag = true;
				}
			});
		}
		public void Abort() { cancel.Cancel(); }
	}

	public class WWWForm {
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); } }
	}

	public class WWW : CustomYieldInstruction, IDisposable {
		readonly HttpExchange exchange = new HttpExchange();
		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			exchange.Start(url, postData == null ? "GET" : "POST", postData, headers, 0);
		}
		public string url { get; private set; }
		public bool isDone { get { return exchange.done; } }
		public override bool keepWaiting { get { return !exchange.done; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public int bytesDownloaded { get { return isDone ? exchange.body.Length : 0; } }
		public string error { get { return isDone ? exchange.error : null; } }
		public byte[] bytes { get { return isDone ? exchange.body : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(exchange.body) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? exchange.responseHeaders : new Dictionary<string, string>(); } }
		public Texture2D texture { get { var t = new Texture2D(8, 8); t.LoadImage(bytes); return t; } }
		public Texture2D textureNonReadable { get { return texture; } }
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		public void Dispose() { if (!exchange.done) exchange.Abort(); }

		public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return s == null ? null : WebUtility.UrlDecode(s); }
	}
}

namespace UnityEngine.Networking {
	public class DownloadHandler : IDisposable {
		internal byte[] bytes = new byte[0];
		internal bool complete;
		public byte[] data { get { return bytes; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public bool isDone { get { return complete; } }
		public void Dispose() { }
	}
	public sealed class DownloadHandlerBuffer : DownloadHandler { }
	public sealed class DownloadHandlerTexture : DownloadHandler {
		public Texture2D texture { get { var t = new Texture2D(8, 8); t.LoadImage(bytes); return t; } }
		public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
	}

	public class UploadHandler : IDisposable {
		internal byte[] bytes;
		public byte[] data { get { return bytes; } }
		public string contentType { get; set; }
		public void Dispose() { }
	}
	public sealed class UploadHandlerRaw : UploadHandler {
		public UploadHandlerRaw(byte[] data) { bytes = data; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation {
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable {
		public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";
		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
		HttpExchange exchange;
		UnityWebRequestAsyncOperation operation;

		public UnityWebRequest() : this(null, kHttpVerbGET) { }
		public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method) {
			this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public int timeout { get; set; }
		public int redirectLimit { get; set; } = 32;
		public bool chunkedTransfer { get; set; }
		public bool useHttpContinue { get; set; } = true;
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;

		public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }
		public string GetRequestHeader(string name) { return requestHeaders.TryGetValue(name, out var v) ? v : null; }

		public bool isDone { get { return exchange != null && exchange.done && Finish(); } }
		bool Finish() {
			if (downloadHandler != null && !downloadHandler.complete) { downloadHandler.bytes = exchange.body; downloadHandler.complete = true; }
			return true;
		}
		public bool isNetworkError { get { return isDone && exchange.networkError; } }
		public bool isHttpError { get { return isDone && !exchange.networkError && exchange.status >= 400; } }
		public string error { get { return isDone ? exchange.error : null; } }
		public long responseCode { get { return isDone ? exchange.status : 0; } }
		public float downloadProgress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public ulong downloadedBytes { get { return isDone ? (ulong)exchange.body.Length : 0; } }
		public string GetResponseHeader(string name) { return isDone && exchange.responseHeaders.TryGetValue(name.ToUpperInvariant(), out var v) ? v : null; }
		public Dictionary<string, string> GetResponseHeaders() { return isDone ? exchange.responseHeaders : null; }

		public UnityWebRequestAsyncOperation SendWebRequest() {
			if (operation != null) return operation;
			var headers = new Dictionary<string, string>(requestHeaders);
			if (uploadHandler != null && uploadHandler.contentType != null && !headers.ContainsKey("Content-Type")) headers["Content-Type"] = uploadHandler.contentType;
			exchange = new HttpExchange();
			exchange.Start(url, method, uploadHandler?.data, headers, timeout);
			operation = new UnityWebRequestAsyncOperation { webRequest = this };
			operation.poll = () => isDone;
			return operation;
		}
		public AsyncOperation Send() { return SendWebRequest(); }
		public void Abort() { exchange?.Abort(); }
		public void Dispose() { if (exchange != null && !exchange.done) exchange.Abort(); }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
		public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
		public static UnityWebRequest Post(string uri, string postData) {
			var data = Encoding.UTF8.GetBytes(WWW.EscapeURL(postData ?? ""));
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(data) { contentType = "application/x-www-form-urlencoded" });
		}
		public static UnityWebRequest Post(string uri, WWWForm formData) {
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" });
		}
		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) {
			var form = new WWWForm();
			foreach (var f in formFields) form.AddField(f.Key, f.Value);
			return Post(uri, form);
		}
		public static UnityWebRequest Put(string uri, byte[] bodyData) {
			return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });
		}
		public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? "")); }
		public static string EscapeURL(string s) { return WWW.EscapeURL(s); }
		public static string UnEscapeURL(string s) { return WWW.UnEscapeURL(s); }
	}
}
