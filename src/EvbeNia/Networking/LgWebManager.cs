/*
 * Sends HTTP requests on thread-pool tasks that share one HttpClient, and delivers each result on
 * the game loop. Send numbers the request and builds the message: a query string for most methods,
 * a JSON body for POST and PUT, and an optional OAuth 1.0 header. It then starts Fetch and keeps
 * the task with its id in pendingRequests. Each DoUpdate, paused or not, takes the finished tasks
 * out in order and raises finishedResponse. The manager must be constructed before any send, and
 * DoDestroy disposes the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace EvbeNia.Networking
{
	/// <summary>
	/// Sends web requests on a worker and hands each response to finishedResponse from DoUpdate, so a
	/// listener that subscribes right after sending still gets it (on a later frame).
	/// </summary>
	public class LgWebManager : LgManager
	{
		public static LgWebManager onlyInstance = null;

		public static event Action<LgWebResponse> finishedResponse;

		private HttpClient client;
		/// <summary>
		/// Incremented before use, so the first request gets id 1. It is static, so ids keep rising
		/// across manager instances.
		/// </summary>
		private static int lastRequestId = 0;

		private List<KeyValuePair<int, Task<LgWebResponse>>> pendingRequests;

		public LgWebManager()
			: base("LgWebManager")
		{
			DebugAssert(onlyInstance == null, "Multiple LgWebManager instances not supported!");
			onlyInstance = this;
			pendingRequests = new List<KeyValuePair<int, Task<LgWebResponse>>>();
			client = new HttpClient();
			// The timeout covers every request. When it expires, the client throws, and Fetch
			// turns that into a 408 response.
			client.Timeout = TimeSpan.FromSeconds(LgCore.EngineParams.NET_HTTP_TIMEOUT);
		}

		public override void DoDestroy()
		{
			onlyInstance = null;
			pendingRequests = null;
			client.Dispose();
			base.DoDestroy();
		}

		/// <summary>
		/// Returns the request's id; its response carries the same id.
		/// </summary>
		public static int SendRequest(LgWebRequest request)
		{
			return Send(request, null);
		}

		/// <summary>
		/// Signs the request with OAuth 1.0 (HMAC-SHA1, consumer key and secret only).
		/// </summary>
		public static int SendOAuthRequest(LgWebRequest request, string privateKey, string publicKey)
		{
			// The order matters: BuildMessage reads oauthKeys[0] as the consumer key and
			// oauthKeys[1] as the consumer secret.
			return Send(request, new string[] { publicKey, privateKey });
		}

		private static int Send(LgWebRequest request, string[] oauthKeys)
		{
			DebugAssert(onlyInstance != null, "LgWebManager not created");
			int id = ++lastRequestId;
			HttpRequestMessage message = BuildMessage(request, oauthKeys);
			DebugLog(request.str_http_method + " " + message.RequestUri, "LgWebManager");
			// The lambda captures this local rather than onlyInstance, which DoDestroy sets to
			// null.
			HttpClient client = onlyInstance.client;
			onlyInstance.pendingRequests.Add(new KeyValuePair<int, Task<LgWebResponse>>(id, Task.Run(() => Fetch(client, message))));
			return id;
		}

		private static HttpRequestMessage BuildMessage(LgWebRequest request, string[] oauthKeys)
		{
			Dictionary<string, object> parameters = request.parameters ?? new Dictionary<string, object>();
			// The test uses the http_method enum, while the message uses str_http_method, so the
			// two must agree.
			bool hasBody = request.http_method == LgHttpMethods.POST || request.http_method == LgHttpMethods.PUT;
			string url = request.url;
			if (!hasBody && parameters.Count > 0)
			{
				url += (url.Contains("?") ? "&" : "?") + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
			}
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(request.str_http_method ?? "GET"), url);
			if (hasBody)
			{
				message.Content = new StringContent(JSON.JsonEncode(new System.Collections.Hashtable(parameters)), Encoding.UTF8, "application/json");
			}
			if (oauthKeys != null)
			{
				// The signature is computed from the final URL, so query parameters are signed. A
				// JSON body is not part of it.
				message.Headers.TryAddWithoutValidation("Authorization", OAuthHeader(message.Method.Method, new Uri(url), oauthKeys[0], oauthKeys[1]));
			}
			return message;
		}

		private static string OAuthHeader(string method, Uri uri, string consumerKey, string consumerSecret)
		{
			// Ordinal sorting gives the byte-order parameter sequence the signature base string
			// needs.
			SortedDictionary<string, string> oauth = new SortedDictionary<string, string>(StringComparer.Ordinal);
			oauth["oauth_consumer_key"] = consumerKey;
			oauth["oauth_nonce"] = Guid.NewGuid().ToString("N");
			oauth["oauth_signature_method"] = "HMAC-SHA1";
			oauth["oauth_timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
			oauth["oauth_version"] = "1.0";

			// This is a sorted copy that also takes the query parameters. The oauth map keeps only
			// the oauth_ fields, and only those go into the header.
			SortedDictionary<string, string> all = new SortedDictionary<string, string>(oauth, StringComparer.Ordinal);
			foreach (string pair in uri.Query.TrimStart('?').Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split('=');
				// A query key without '=' gets an empty value. A query key equal to an oauth key
				// overwrites it in the signed set only.
				all[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty;
			}
			string paramString = string.Join("&", all.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
			string baseUrl = uri.GetLeftPart(UriPartial.Path);
			// The base string is METHOD&enc(URL without its query)&enc(param string).
			string baseString = method.ToUpperInvariant() + "&" + Uri.EscapeDataString(baseUrl) + "&" + Uri.EscapeDataString(paramString);
			// The key is the encoded secret plus "&" with an empty token secret, because only
			// consumer credentials are used.
			using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Uri.EscapeDataString(consumerSecret) + "&")))
			{
				oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
			}
			return "OAuth " + string.Join(", ", oauth.Select(p => Uri.EscapeDataString(p.Key) + "=\"" + Uri.EscapeDataString(p.Value) + "\""));
		}

		/// <summary>
		/// A request that gets no answer at all (no connection, timeout) comes back as 408.
		/// </summary>
		private static LgWebResponse Fetch(HttpClient client, HttpRequestMessage message)
		{
			try
			{
				// This blocks only the worker thread. Reading .Result below likewise waits off the
				// game loop.
				using (HttpResponseMessage response = client.Send(message))
				{
					string body = response.Content.ReadAsStringAsync().Result;
					IEnumerable<string> cookies;
					string cookie = response.Headers.TryGetValues("Set-Cookie", out cookies) ? string.Join("; ", cookies) : string.Empty;
					return new LgWebResponse(((int)response.StatusCode).ToString(), response.ReasonPhrase, body, cookie);
				}
			}
			catch (Exception e)
			{
				// Any exception becomes 408 with the inner exception's message when there is one,
				// so the task itself never faults.
				return new LgWebResponse("408", (e.InnerException ?? e).Message, string.Empty, string.Empty);
			}
		}

		public override void DoUpdate()
		{
			for (int i = 0; i < pendingRequests.Count; i++)
			{
				KeyValuePair<int, Task<LgWebResponse>> pending = pendingRequests[i];
				if (pending.Value.IsCompleted)
				{
					// The i-- keeps the element that shifts into slot i from being skipped.
					pendingRequests.RemoveAt(i--);
					LgWebResponse response = pending.Value.Result;
					response.SetID(pending.Key);
					DebugLog("Response " + pending.Key + ": " + response.http_status + " " + response.http_message, "LgWebManager");
					// With no subscriber, the response is lost, since it has already left the
					// pending list.
					if (finishedResponse != null)
					{
						finishedResponse(response);
					}
				}
			}
		}

		public override void DoPausedUpdate()
		{
			// Responses keep flowing while the game is paused.
			DoUpdate();
		}
	}
}
