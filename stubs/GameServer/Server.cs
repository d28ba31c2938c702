// Stand-in for the game's servers, which cannot be had: the CDN that Ext.Unity3D.Cdn.WWWFile reads
// (the manifest and the asset files) and the API that Quaretra.Network.Client posts to. One player's
// state is kept in memory, seeded from data/player.json; see README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>An error answer: its code goes back to the client with no result.</summary>
	public class ApiError : Exception
	{
		public readonly int Code;
		public ApiError(int code, string message) : base(message) { Code = code; }
	}

	public partial class Server
	{
		// Codes of this stand-in's own (the client compares success with 1000).
		public const int Success = 1000;
		public const int BadRequest = -9001;   // headers, cipher text or JSON not readable
		public const int UnknownCall = -9002;  // no such clazz.method
		public const int BadParams = -9003;    // the params are not what the call takes
		public const int NotFound = -9005;     // no such message, session, table row ...
		public const int NotNow = -9006;       // already done, or not open now

		private HttpListener listener;
		private Thread thread;
		private readonly object sync = new object();

		public int Port { get; private set; }
		/// <summary>The name (clazz.method) of every API call received, in order: tests read it to see what was sent.</summary>
		public readonly System.Collections.Concurrent.ConcurrentQueue<string> CallLog = new System.Collections.Concurrent.ConcurrentQueue<string>();
		public string DataDir { get; private set; }

		public Server()
		{
			DataDir = Path.Combine(AppContext.BaseDirectory, "data");
			Load();
			calls = Calls();
		}

		/// <summary>Listens on 127.0.0.1:port (0 = a free port, read back from Port).</summary>
		public void Start(int port)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		public void Stop()
		{
			if (listener == null) return;
			listener.Close();
			listener = null;
		}

		public string BaseAddress { get { return "http://127.0.0.1:" + Port + "/"; } }

		private void Loop()
		{
			var l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); }
				catch (Exception) { break; }
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}

		private void Handle(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			int status = 200;
			byte[] body;
			string type = "application/json";
			try
			{
				string path = req.Url.AbsolutePath;
				if (req.HttpMethod == "POST" && path == "/api")
				{
					string text;
					using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) text = r.ReadToEnd();
					body = Encoding.UTF8.GetBytes(Api(req.Headers, text, req.RemoteEndPoint.Address.ToString()));
				}
				else if (req.HttpMethod == "GET" && path.Contains("/manifest/") && path.EndsWith(".json"))
				{
					body = Encoding.UTF8.GetBytes(Manifest().ToString(Formatting.None));
				}
				else if (req.HttpMethod == "GET" && (body = ReadFile(path)) != null)
				{
					type = path.EndsWith(".json") ? "application/json" : path.EndsWith(".txt") ? "text/plain; charset=utf-8" : "application/octet-stream";
				}
				else
				{
					status = 404;
					body = Encoding.UTF8.GetBytes("not found");
					type = "text/plain";
				}
			}
			catch (Exception e)
			{
				status = 500;
				body = Encoding.UTF8.GetBytes(e.Message);
				type = "text/plain";
			}
			Log("{0} {1} -> {2}", req.HttpMethod, req.Url.PathAndQuery, status);
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
		}

		public static bool Verbose = true;
		private static void Log(string format, params object[] args)
		{
			if (Verbose) Console.WriteLine("[server] " + format, args);
		}

		/// <summary>The manifest NetworkControl.LoadManifest reads: api points back here, no maintenance, no reply cipher.</summary>
		private JObject Manifest()
		{
			return new JObject
			{
				["permit"] = "",
				["not"] = "",
				["api"] = BaseAddress + "api",
				["mra"] = BaseAddress + "asset/",
				["biv"] = BaseAddress + "builtin.json",
				["ios"] = "0.0.0",
				["aos"] = "0.0.0",
				["cry"] = "False",
				["trm_kr"] = BaseAddress + "terms_kr.txt",
				["pri_kr"] = BaseAddress + "privacy_kr.txt",
				["trm_en"] = BaseAddress + "terms_en.txt",
				["pri_en"] = BaseAddress + "privacy_en.txt",
				["webnotice"] = "",
			};
		}

		/// <summary>A file under data/ (the asset set, the built-in data, the terms texts); null when absent.
		/// "$SERVER/" in a JSON file stands for this server's address. The images, sounds and charts that the
		/// asset rows name under res/ cannot be had: one not in data/res/ is answered with a blank 1x1 PNG
		/// (.png) or no bytes.</summary>
		private byte[] ReadFile(string urlPath)
		{
			string rel = Uri.UnescapeDataString(urlPath).TrimStart('/');
			string full = Path.GetFullPath(Path.Combine(DataDir, rel));
			string root = Path.GetFullPath(DataDir) + Path.DirectorySeparatorChar;
			if (!full.StartsWith(root)) return null;
			if (!File.Exists(full))
				return !rel.StartsWith("res/") ? null : rel.EndsWith(".png") ? Convert.FromBase64String(BlankPng) : new byte[0];
			if (!full.EndsWith(".json") && !full.EndsWith(".bin")) return File.ReadAllBytes(full);
			return Encoding.UTF8.GetBytes(DataText(full).Replace("$SERVER/", BaseAddress));
		}

		private const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

		// ---- the API ----

		/// <summary>The cipher the client uses (src/Network/Cipher/Cipher.cs): AES-256-CBC, PKCS7, Base64 text,
		/// key = the UTF-8 bytes of the Sysb setting SYSB_STRING_7145493, IV = the UTF-8 bytes of the IV header.</summary>
		private static Aes CreateAes(string iv)
		{
			string key = Environment.GetEnvironmentVariable("SYSB_STRING_7145493");
			if (string.IsNullOrEmpty(key)) throw new InvalidOperationException("SYSB_STRING_7145493 is not set");
			var aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = Encoding.UTF8.GetBytes(key);
			aes.IV = Encoding.UTF8.GetBytes(iv);
			return aes;
		}

		private static string Decrypt(string iv, string base64)
		{
			using (var aes = CreateAes(iv))
			{
				byte[] data = Convert.FromBase64String(base64);
				return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
			}
		}

		/// <summary>One POST: decrypts {clazz, method, paramz}, runs the call on the state and answers
		/// {code, result, invoke} (plain JSON: the manifest says cry=False).</summary>
		private string Api(System.Collections.Specialized.NameValueCollection headers, string body, string remoteIp)
		{
			var answer = new JObject();
			var invoke = new JArray();
			string name = "?";
			try
			{
				string iv = headers["X-SuperStar-AES-IV"];
				if (string.IsNullOrEmpty(iv) || headers["X-SuperStar-API-Version"] == null) throw new ApiError(BadRequest, "missing headers");
				JObject packet;
				try { packet = JObject.Parse(Decrypt(iv, body)); }
				catch (Exception e) when (!(e is InvalidOperationException)) { throw new ApiError(BadRequest, "unreadable body: " + e.Message); }
				name = (string)packet["clazz"] + "." + (string)packet["method"];
				CallLog.Enqueue(name);
				var paramz = packet["paramz"] as JArray ?? new JArray();
				Func<Call, JToken> handler;
				if (!calls.TryGetValue(name, out handler)) throw new ApiError(UnknownCall, "unknown call " + name);
				JToken result;
				lock (sync)
				{
					// -3009 (the client's ACCESSTOKEN_UNVALIDATE): not the token the last login gave.
					if (!openCalls.Contains(name) && (token == null || headers["X-SuperStar-AccessToken"] != token)) throw new ApiError(-3009, "log in first");
					current = new Call { Params = paramz, Invoke = invoke, RemoteIp = remoteIp };
					result = handler(current);
				}
				answer["code"] = Success;
				answer["result"] = result ?? JValue.CreateNull();
			}
			catch (ApiError e)
			{
				answer["code"] = e.Code;
				answer["result"] = JValue.CreateNull();
				Log("{0}: error {1} ({2})", name, e.Code, e.Message);
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is NullReferenceException || e is JsonException || e is OverflowException)
			{
				answer["code"] = BadParams;
				answer["result"] = JValue.CreateNull();
				Log("{0}: bad params ({1})", name, e.Message);
			}
			answer["invoke"] = invoke;
			Log("{0} -> {1}", name, answer["code"]);
			return answer.ToString(Formatting.None).Replace("$SERVER/", BaseAddress);
		}

		/// <summary>What a call gets: its params, the invokes (pushes) to send back, the caller's address.</summary>
		public class Call
		{
			public JArray Params;
			public JArray Invoke;
			public string RemoteIp;

			public JToken P(int i)
			{
				if (i >= Params.Count) throw new ArgumentException("param " + i + " missing");
				return Params[i];
			}
			public long Long(int i) { return P(i).Value<long>(); }
			public int Int(int i) { return P(i).Value<int>(); }
			public string Str(int i) { return P(i).Type == JTokenType.Null ? null : P(i).Value<string>(); }
			/// <summary>A list the client sends as one JSON text, e.g. "[1,2]".</summary>
			public List<long> Ids(int i) { return JArray.Parse(Str(i)).ToObject<List<long>>(); }
			public void Push(string method, params object[] paramz)
			{
				Invoke.Add(new JObject { ["method"] = method, ["paramz"] = JArray.FromObject(paramz) });
			}
		}
	}
}
