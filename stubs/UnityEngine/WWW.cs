// Stand-in for the Unity engine: WWW, doing real HTTP (GET, or POST with a body and headers) in the background
// and reading file:// addresses; a coroutine that yields it waits until isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient client = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] data;
		string errorText;

		public string url { get; }
		public bool isDone { get { return done; } }
		public override bool keepWaiting { get { return !done; } }
		public string error { get { return done ? errorText : null; } }
		public byte[] bytes { get { return done ? data ?? new byte[0] : new byte[0]; } }
		public string text {
			get {
				var b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			Task.Run(() => Fetch(postData, headers ?? new Dictionary<string, string>()));
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers) {
			try {
				var uri = new Uri(url);
				if (uri.IsFile) {
					data = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null) {
					req.Content = new ByteArrayContent(postData);
					if (!headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
						req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				foreach (var h in headers)
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using (var resp = await client.SendAsync(req, cancel.Token)) {
					data = await resp.Content.ReadAsByteArrayAsync();
					responseHeaders["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (var h in resp.Headers.Concat(resp.Content.Headers)) responseHeaders[h.Key] = string.Join(", ", h.Value);
					if (!resp.IsSuccessStatusCode) errorText = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			} catch (Exception e) {
				// A failed connection or a missing file gives the .NET exception's message as the
				// error, whose wording differs from Unity's own error texts.
				errorText = e is OperationCanceledException ? "Request aborted" : e.InnerException?.Message ?? e.Message;
			} finally {
				done = true;
			}
		}

		public void Dispose() { if (!done) cancel.Cancel(); }
	}
}
