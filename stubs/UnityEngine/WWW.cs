// Stand-in for the Unity engine: WWW (real HTTP through HttpClient in the background)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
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
							if (!response.IsSuccessStatusCode) error = status + " " + response.ReasonPhrase;
						}
					}
				} catch (OperationCanceledException) {
					error = cancel.IsCancellationRequested ? "Request timeout" : "Request aborted";
				} catch (Exception e) {
					error = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message;
				} finally {
					doneFlag = true;
				}
			});
		}
		public void Abort() { cancel.Cancel(); }
	}

	public class WWW : CustomYieldInstruction, IDisposable {
		readonly HttpExchange exchange = new HttpExchange();
		/// <summary>
		/// Unity's WWW also has constructors for POST data, a WWWForm and headers; this stub has
		/// only the GET one.
		/// </summary>
		public WWW(string url) { exchange.Start(url, "GET", null, null, 0); }
		public bool isDone { get { return exchange.done; } }
		public override bool keepWaiting { get { return !exchange.done; } }
		public string error { get { return isDone ? exchange.error : null; } }
		public byte[] bytes { get { return isDone ? exchange.body : new byte[0]; } }
		public Texture2D texture { get { var t = new Texture2D(8, 8); t.LoadImage(bytes); return t; } }
		public void Dispose() { if (!exchange.done) exchange.Abort(); }

		public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }
	}
}
