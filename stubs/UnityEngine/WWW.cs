// Stand-in for Unity's WWW and WWWForm: real HTTP with HttpClient on a background task. The setting
// GAME_SERVER_URL (e.g. http://127.0.0.1:5123) replaces scheme, host and port of every request, keeping
// path and query. As in Unity, a status other than 2xx sets error ("400 Bad Request") and keeps the
// body in text; responseHeaders["STATUS"] is the status line. While a request is in flight a frame
// waits up to its own length in real time for it, so game time and real time keep pace.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, UseProxy = false });
		static readonly List<Task> inFlight = new List<Task>();

		volatile bool done;
		string failure;
		byte[] body = new byte[0];
		Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource();
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task t = Send(url, postData, headers);
			lock (inFlight) inFlight.Add(t);
		}

		public string url { get; }
		public bool isDone { get { return done; } }
		public override bool keepWaiting { get { return !done; } }
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done ? body : new byte[0]; } }
		public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return done ? headers : new Dictionary<string, string>(); } }
		public AssetBundle assetBundle { get { return done ? bundle ?? (bundle = AssetBundle.LoadFromMemory(body)) : null; } }
		public Texture2D texture { get { return new Texture2D(2, 2); } }

		public void Dispose() { if (!done) cancel.Cancel(); }

		/// <summary>The address the request goes to: GAME_SERVER_URL's scheme, host and port, the url's path and query.</summary>
		internal static Uri Target(string url)
		{
			var uri = new Uri(url, UriKind.Absolute);
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server) || uri.IsFile) return uri;
			var s = new Uri(server, UriKind.Absolute);
			return new UriBuilder(uri) { Scheme = s.Scheme, Host = s.Host, Port = s.Port }.Uri;
		}

		async Task Send(string address, byte[] postData, Dictionary<string, string> requestHeaders)
		{
			try {
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Target(address));
				if (postData != null) {
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (requestHeaders != null)
					foreach (var h in requestHeaders) {
						if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) {
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						} else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using HttpResponseMessage response = await client.SendAsync(request, cancel.Token).ConfigureAwait(false);
				body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				int code = (int)response.StatusCode;
				string reason = response.ReasonPhrase ?? response.StatusCode.ToString();
				foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
				headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + code + " " + reason;
				if (code < 200 || code > 299) failure = code + " " + reason;
			} catch (OperationCanceledException) {
				failure = "Request aborted";
			} catch (UriFormatException) {
				failure = "<url> malformed";
			} catch (HttpRequestException) {
				failure = "Cannot connect to destination host";
			} catch (Exception e) {
				failure = e.Message;
			}
			done = true;
		}

		/// <summary>Called by each frame: waits up to the given time for the requests in flight.</summary>
		internal static void WaitForResponses(TimeSpan most)
		{
			Task[] tasks;
			lock (inFlight) { inFlight.RemoveAll(t => t.IsCompleted); tasks = inFlight.ToArray(); }
			if (tasks.Length > 0) Task.WaitAll(tasks, most);
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		/// <summary>The fields url-encoded, as the body of a POST.</summary>
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); }
		}
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
