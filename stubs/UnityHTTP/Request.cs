// Stand-in for UnityHTTP: HTTP.Request sends a real HTTP request with the framework's HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	/// <summary>
	/// Send() starts the request on a background task; the caller polls isDone (a coroutine's
	/// `while (!request.isDone) yield return null;`). Each isDone check waits up to AnswerWait for the
	/// answer, so frames stepped faster than real time (host, tests) see a local server answer by the
	/// next frame. The result is taken over, and logged, by the isDone check that sees the task
	/// finished, so response is set on the caller's (main) thread. A request that fails to connect
	/// ends done with response null.
	/// </summary>
	public class Request
	{
		public static bool LogAllRequests;
		public static bool VerboseLogging;

		static readonly HttpClient client = new HttpClient();
		static readonly TimeSpan AnswerWait = TimeSpan.FromSeconds(5);

		public Response response;

		readonly string method;
		readonly string uri;
		readonly byte[] bytes;
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		Task<Response> task;
		Exception error;
		bool done;

		/// <summary>The form's fields go as a URL-encoded body (when it has any), whatever the method.</summary>
		public Request(string method, string uri, WWWForm form)
		{
			this.method = method.ToUpperInvariant();
			this.uri = uri;
			bytes = form.data;
			SetHeader("Content-Type", "application/x-www-form-urlencoded");
		}

		public bool isDone
		{
			get
			{
				if (!done && task != null && ((IAsyncResult)task).AsyncWaitHandle.WaitOne(AnswerWait))
				{
					done = true;
					if (task.IsCompletedSuccessfully)
						response = task.Result;
					else
					{
						error = task.Exception.GetBaseException();
						Debug.LogError("HTTP " + method + " " + uri + " failed: " + error.Message);
					}
					if (LogAllRequests)
						Debug.Log(InfoString(VerboseLogging));
				}
				return done;
			}
		}

		public void AddHeader(string name, string value)
		{
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>Replaces every value the header had.</summary>
		public void SetHeader(string name, string value)
		{
			headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			AddHeader(name, value);
		}

		public void Send()
		{
			var message = new HttpRequestMessage(new HttpMethod(method), uri);
			if (bytes != null && bytes.Length > 0)
				message.Content = new ByteArrayContent(bytes);
			foreach (var h in headers)
			{
				// Content-Type and the like belong to the body; without a body they are dropped.
				if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
					message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			}
			if (LogAllRequests)
				Debug.Log("HTTP " + method + " " + uri + " sent");
			task = Run(message);
		}

		static async Task<Response> Run(HttpRequestMessage message)
		{
			using (message)
			using (var reply = await client.SendAsync(message).ConfigureAwait(false))
			{
				return new Response((int)reply.StatusCode, await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
			}
		}

		/// <summary>One line: method, URI and outcome; verbose adds the headers, the body sent and the text received.</summary>
		public string InfoString(bool verbose)
		{
			var s = new StringBuilder(method + " " + uri + " -> ");
			s.Append(response != null ? response.status.ToString() : error != null ? "failed: " + error.Message : "pending");
			if (verbose)
			{
				foreach (var h in headers)
					s.Append("\n  " + h.Key + ": " + h.Value);
				if (bytes != null && bytes.Length > 0)
					s.Append("\n  sent: " + Encoding.UTF8.GetString(bytes));
				if (response != null)
					s.Append("\n  received: " + response.Text);
			}
			return s.ToString();
		}
	}
}
