// Stand-in of the analytics server that Haapi calls, on 127.0.0.1: it answers create ghost, sign on,
// start session, send event(s) and delete ghost as the game's callbacks expect, unzips the bodies,
// and prints the events it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

public class HaapiServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly HashSet<string> ghosts = new HashSet<string>();
	readonly HashSet<string> deleted = new HashSet<string>();
	int nextId = 1;

	public string BaseUrl { get; }

	public HaapiServer()
	{
		int port = FreePort();
		BaseUrl = "http://127.0.0.1:" + port + "/json/v2/";
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			try { Answer(context); }
			catch (Exception e) { Print("error " + e.Message); context.Response.StatusCode = 500; context.Response.Close(); }
		}
	}

	void Answer(HttpListenerContext context)
	{
		var request = context.Request;
		string path = request.Url.AbsolutePath;
		string call = path.Substring(path.IndexOf("/json/v2/", StringComparison.Ordinal) + "/json/v2/".Length);
		var args = Parse(request.HttpMethod == "GET" ? request.Url.Query.TrimStart('?') : Body(request));
		int status = 200;
		string body = "";
		lock (this)
		{
			switch (call)
			{
				case "Account/CreateGhost":
					ghosts.Add(args["uid"]);
					body = "{\"id\":" + nextId++ + ",\"uid\":\"" + args["uid"] + "\"}";
					Print("create ghost " + args["uid"]);
					break;
				case "Account/SignOnWithGhostUid":
					if (deleted.Contains(args["uid"])) { status = 601; body = "GHOST DELETED"; }
					else { ghosts.Add(args["uid"]); body = "{\"id\":" + nextId++ + ",\"uid\":\"" + args["uid"] + "\"}"; }
					Print("sign on " + args["uid"] + (status == 200 ? "" : " refused: deleted"));
					break;
				case "Game/StartSession":
					body = "S" + nextId++;
					Print("start session " + body + " for account " + args["session_id"]);
					break;
				case "Game/SendEvent":
					status = 204;
					Print("event " + args["event_id"] + " " + args["data"] + " in " + args["session_id"]);
					break;
				case "Game/SendEvents":
					status = 204;
					foreach (JObject e in JArray.Parse(args["events"]))
						Print("event " + (int)e["event_id"] + " " + e["data"].ToString(Newtonsoft.Json.Formatting.None) + " in " + args["session_id"]);
					break;
				case "Account/DeleteGhost":
					status = ghosts.Remove(args["uid"]) ? 204 : 604;
					deleted.Add(args["uid"]);
					Print("delete ghost " + args["uid"] + " replaced by " + args["new_uid"]);
					break;
				default:
					status = 404;
					break;
			}
		}
		byte[] bytes = Encoding.UTF8.GetBytes(body);
		context.Response.StatusCode = status;
		if (status != 204) context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	static void Print(string line) { Console.WriteLine("[HaapiServer] " + line); }

	static string Body(HttpListenerRequest request)
	{
		Stream input = request.InputStream;
		if ((request.Headers["Content-Encoding"] ?? "").Contains("gzip")) input = new GZipStream(input, CompressionMode.Decompress);
		using (var reader = new StreamReader(input, Encoding.UTF8)) return reader.ReadToEnd();
	}

	static Dictionary<string, string> Parse(string form)
	{
		var d = new Dictionary<string, string>();
		foreach (var pair in form.Split('&').Where(p => p.Length > 0))
		{
			int i = pair.IndexOf('=');
			d[Uri.UnescapeDataString(i < 0 ? pair : pair.Substring(0, i))] = i < 0 ? "" : Uri.UnescapeDataString(pair.Substring(i + 1).Replace('+', ' '));
		}
		return d;
	}

	public void Dispose()
	{
		listener.Stop();
		listener.Close();
	}
}
