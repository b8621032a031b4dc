// Stand-in for the Unity engine: WWW and WWWForm doing real HTTP on a background task.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>An HTTP request started at construction; yield it in a coroutine to wait until isDone.</summary>
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		byte[] body = new byte[0];
		string err;
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			task = Task.Run(() => Fetch(url, form));
		}

		void Fetch(string url, WWWForm form)
		{
			try
			{
				var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null)
				{
					req.Content = new ByteArrayContent(form.data);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				using var resp = client.Send(req);
				body = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				var h = new Dictionary<string, string>();
				foreach (var kv in resp.Headers.Concat(resp.Content.Headers)) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
				h["STATUS"] = "HTTP/" + resp.Version.ToString(2) + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
				headers = h;
				if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e) { err = e.InnerException?.Message ?? e.Message; }
		}

		/// <summary>Waits up to 5 s for the answer, so frames stepped faster than real time see a local server's answer by the next frame.</summary>
		public bool isDone => task.Wait(TimeSpan.FromSeconds(5));
		/// <summary>Null on success, else "code reason" or the failure's message.</summary>
		public string error { get { task.Wait(); return err; } }
		public string text { get { task.Wait(); return Encoding.UTF8.GetString(body); } }
		/// <summary>Upper-case header names, plus STATUS ("HTTP/1.1 200 OK").</summary>
		public Dictionary<string, string> responseHeaders { get { task.Wait(); return headers; } }
		/// <summary>A texture holding the downloaded bytes (size read from a PNG header), or null on error or no data.</summary>
		public Texture2D texture
		{
			get
			{
				task.Wait();
				if (err != null || body.Length == 0) return null;
				bool png = body.Length >= 24 && body[1] == 'P' && body[2] == 'N' && body[3] == 'G';
				int w = png ? (body[16] << 24 | body[17] << 16 | body[18] << 8 | body[19]) : 8;
				int h = png ? (body[20] << 24 | body[21] << 16 | body[22] << 8 | body[23]) : 8;
				return new Texture2D(w, h) { png = png ? body : null };
			}
		}
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		/// <summary>The fields, URL-encoded.</summary>
		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
	}
}
