// Stand-in for Unity's engine runtime (UnityEngine): WWW and WWWForm over real HTTP (HttpClient).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>An HTTP request that runs on a task: GET, or POST when there is post data; isDone when it finished,
	/// error null when ok else the error text ("500 Internal Server Error"); text/bytes hold the body either way.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource();
		volatile bool done;
		byte[] body = new byte[0];
		string errorText;
		Dictionary<string, string> headersIn = new Dictionary<string, string>();
		Texture2D tex;

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }
		public WWW(string url, byte[] postData, Hashtable headers)
			: this(url, postData, headers?.Cast<DictionaryEntry>().ToDictionary(e => e.Key.ToString(), e => e.Value?.ToString())) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Send(url, postData, headers));
		}

		async Task Send(string address, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, address);
				string contentType = "application/x-www-form-urlencoded";
				if (headers != null)
					foreach (var h in headers)
					{
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
						else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token).ConfigureAwait(false))
				{
					body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					hs["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers.Concat(response.Content.Headers)) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					headersIn = hs;
					if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (OperationCanceledException) { errorText = "Request aborted"; }
			catch (Exception e) { errorText = e.InnerException?.Message ?? e.Message; }
			done = true;
		}

		public string url { get; }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress here is only ever 0 or 1; Unity's WWW reports the download's progress in
		/// between.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? errorText : null; } }
		public byte[] bytes { get { return done ? body : new byte[0]; } }
		public string text { get { return done ? new UTF8Encoding(false).GetString(body).TrimStart('\uFEFF') : ""; } }
		public Dictionary<string, string> responseHeaders { get { return done ? headersIn : new Dictionary<string, string>(); } }
		/// <summary>A blank texture of the downloaded image's size.</summary>
		public Texture2D texture { get { if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(bytes); } return tex; } }
		public Texture2D textureNonReadable { get { return texture; } }
		public void Dispose() { if (!done) cancel.Cancel(); }

		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}

	/// <summary>Form fields sent url-encoded.</summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? "")))); } }
	}
}
