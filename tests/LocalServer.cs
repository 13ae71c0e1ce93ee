// Test helper: a local HTTP server in the place of the game's servers (server message, bundles, analytics).
// It answers the paths a test sets and 404 otherwise, and keeps the paths and bodies it was sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public sealed class LocalServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, KeyValuePair<int, string>> answers = new Dictionary<string, KeyValuePair<int, string>>();
	public readonly string Url;
	public readonly List<string> Requests = new List<string>();
	public readonly List<string> Bodies = new List<string>();

	public LocalServer()
	{
		int port = 20000 + new System.Random().Next(20000);
		Url = "http://localhost:" + port;
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerContext ctx = listener.GetContext();
					string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
					KeyValuePair<int, string> answer;
					lock (answers)
					{
						Requests.Add(ctx.Request.Url.AbsolutePath);
						Bodies.Add(body);
						if (!answers.TryGetValue(ctx.Request.Url.AbsolutePath, out answer)) answer = new KeyValuePair<int, string>(404, "missing");
					}
					byte[] bytes = Encoding.UTF8.GetBytes(answer.Value);
					ctx.Response.StatusCode = answer.Key;
					ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
					ctx.Response.Close();
				}
			}
			catch (HttpListenerException) { }
			catch (ObjectDisposedException) { }
			catch (InvalidOperationException) { }
		}) { IsBackground = true }.Start();
	}

	public LocalServer(string path, int status, string body) : this()
	{
		Serve(path, status, body);
	}

	public void Serve(string path, int status, string body)
	{
		lock (answers) answers[path] = new KeyValuePair<int, string>(status, body);
	}

	/// <summary>What was sent so far, taken under the server's lock.</summary>
	public string[] BodiesSoFar()
	{
		lock (answers) return Bodies.ToArray();
	}

	public void Dispose() { listener.Close(); }
}
