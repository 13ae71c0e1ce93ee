// Stand-in for the HTTP library (namespace HTTP) that the editor Parse FSM and the Parse REST classes
// name: a request made, given headers and a text body, and sent; the handler gets the request back
// with its response. The request is really made, synchronously inside Send (as the engine stand-in's WWW
// does, without the wait); a request that cannot be made leaves the response null.
using System;
using System.Collections.Generic;
using System.Text;

namespace HTTP
{
	public class Request
	{
		static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string method;
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		byte[] body;

		public Uri uri { get; private set; }
		public Response response { get; private set; }

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		public void AddHeader(string name, string value)
		{
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>The body, sent as UTF-8.</summary>
		public string Text
		{
			set { body = value == null ? null : Encoding.UTF8.GetBytes(value); }
		}

		public void Send(Action<Request> handler)
		{
			try
			{
				System.Net.Http.HttpRequestMessage req = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod(method), uri);
				if (body != null)
				{
					req.Content = new System.Net.Http.ByteArrayContent(body);
				}
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
					{
						req.Content.Headers.Remove(h.Key);
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				System.Net.Http.HttpResponseMessage resp = client.Send(req);
				Response r = new Response();
				r.Bytes = resp.Content.ReadAsByteArrayAsync().Result;
				foreach (var h in resp.Headers) r.headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				foreach (var h in resp.Content.Headers) r.headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				response = r;
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("[HTTP stand-in] " + method + " " + uri + ": " + (e.InnerException ?? e).Message);
				response = null;
			}
			if (handler != null)
			{
				handler(this);
			}
		}
	}

	public class Response
	{
		internal readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public byte[] Bytes { get; internal set; }

		/// <summary>The header's value, or "" when the response has no such header.</summary>
		public string GetHeader(string name)
		{
			string value;
			return headers.TryGetValue(name.ToUpperInvariant(), out value) ? value : string.Empty;
		}
	}

	public static class URL
	{
		/// <summary>
		/// Escapes text for a query string value.
		/// </summary>
		public static string Encode(string text)
		{
			return Uri.EscapeDataString(text);
		}
	}
}
