// Working replacement for the BestHTTP plug-in on System.Net.Http: headers, basic credentials, a
// raw (gzip) body, the connect and request timeouts of HTTPManager. The callback runs on the
// game's frame with the response, or with null when the request failed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using BestHTTP.Authentication;

namespace BestHTTP
{
	/// <summary>
	/// Only Get and Post exist here; the plug-in's HTTPMethods also has Head, Put, Delete, Patch
	/// and others.
	/// </summary>
	public enum HTTPMethods { Get, Post }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public static class HTTPManager
	{
		public static TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);
		public static TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);
	}

	public class HTTPResponse
	{
		public int StatusCode { get; internal set; }
		public byte[] Data { get; internal set; }
		public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
	}

	public class HTTPRequest
	{
		readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>();
		readonly OnRequestFinishedDelegate callback;
		public Uri Uri { get; }
		public HTTPMethods MethodType { get; }
		public Credentials Credentials { get; set; }
		public byte[] RawData { get; set; }

		public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = method;
			this.callback = callback;
		}

		public void AddHeader(string name, string value)
		{
			if (!headers.TryGetValue(name, out var list)) headers[name] = list = new List<string>();
			list.Add(value);
		}

		public void SetHeader(string name, string value) { headers[name] = new List<string> { value }; }

		public HTTPRequest Send()
		{
			Interlocked.Increment(ref UnityEngine.Host.pendingAnswers);
			System.Threading.Tasks.Task.Run(async () =>
			{
				HTTPResponse response = null;
				try
				{
					using (var handler = new SocketsHttpHandler { ConnectTimeout = HTTPManager.ConnectTimeout, AutomaticDecompression = DecompressionMethods() })
					using (var client = new HttpClient(handler) { Timeout = HTTPManager.RequestTimeout })
					{
						var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
						if (RawData != null) message.Content = new ByteArrayContent(RawData);
						// A header that HttpClient refuses on the request (Content-Type, for one)
						// goes on the body instead, so it is dropped when there is no RawData,
						// while the plug-in sends every header it was given.
						foreach (var h in headers)
							if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
								message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						if (Credentials != null && Credentials.Type == AuthenticationTypes.Basic)
							message.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials.UserName + ":" + Credentials.Password)));
						var answer = await client.SendAsync(message);
						response = new HTTPResponse { StatusCode = (int)answer.StatusCode, Data = await answer.Content.ReadAsByteArrayAsync() };
					}
				}
				catch (Exception)
				{
					response = null;
				}
				UnityEngine.Host.Later(() => callback(this, response));
				Interlocked.Decrement(ref UnityEngine.Host.pendingAnswers);
			});
			return this;
		}

		static System.Net.DecompressionMethods DecompressionMethods() => System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
	}
}

namespace BestHTTP.Authentication
{
	/// <summary>
	/// Only Basic exists here; the plug-in's enum also has Unknown and Digest.
	/// </summary>
	public enum AuthenticationTypes { Basic }

	public class Credentials
	{
		public AuthenticationTypes Type { get; }
		public string UserName { get; }
		public string Password { get; }
		public Credentials(AuthenticationTypes type, string userName, string password) { Type = type; UserName = userName; Password = password; }
	}
}

namespace BestHTTP.Decompression.Zlib
{
	public static class GZipStream
	{
		public static byte[] CompressString(string s)
		{
			using (var output = new MemoryStream())
			{
				using (var gzip = new System.IO.Compression.GZipStream(output, CompressionLevel.Optimal)) { var b = Encoding.UTF8.GetBytes(s); gzip.Write(b, 0, b.Length); }
				return output.ToArray();
			}
		}
	}
}
