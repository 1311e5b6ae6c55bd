// Stands in for the game's server: the GFNet CLS socket (one packet per connection, then close) and the HTTP host of the bundles and the web log.
// Handlers run one at a time (under lock(this)); one returns the `result` payload (null => that call fails) and may Put siblings of `result` (Login's eventResult) into Results.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using TORLATIA.Net.CSGFNet;
using TORLATIA.Net.JsonBase;

namespace GameServer {
	public partial class Server {
		public delegate Json Handler(User user, JsonObject prms);

		protected Dictionary<string, Handler> functions = new Dictionary<string, Handler>();
		[ThreadStatic] protected static JsonObject Results;
		public readonly Dictionary<int, User> Users = new Dictionary<int, User>();
		public readonly Dictionary<string, User> UsersByPriId = new Dictionary<string, User>();
		public readonly Dictionary<long, User> Sessions = new Dictionary<long, User>();
		public readonly List<string> WebLogs = new List<string>();
		public TimeSpan ClockOffset;
		public string WebBase = "res/";
		public readonly string DataDir;
		public int SocketPort { get; private set; }
		public int HttpPort { get; private set; }

		private TcpListener sockListener, httpListener;
		private int nextUserKey = 1001, nextRecKey = 1;
		private Random rnd = new Random();

		partial void RegisterFunctions();
		partial void OnNewUser(User user);

		public Server(int socketPort, int httpPort) {
			SocketPort = socketPort;
			HttpPort = httpPort;
			foreach (AssemblyMetadataAttribute a in typeof(Server).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()) {
				if (a.Key == "DataDir") {
					DataDir = a.Value;
				}
			}
			RegisterFunctions();
		}

		public DateTime Now {
			get { return DateTime.Now + ClockOffset; }
		}

		public static string Date(DateTime d) {
			return d.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
		}

		public void Start() {
			sockListener = Listen(SocketPort, ServeSocket);
			SocketPort = ((IPEndPoint)sockListener.LocalEndpoint).Port;
			httpListener = Listen(HttpPort, ServeHttp);
			HttpPort = ((IPEndPoint)httpListener.LocalEndpoint).Port;
		}

		public void Stop() {
			sockListener.Stop();
			httpListener.Stop();
		}

		private static TcpListener Listen(int port, Action<TcpClient> serve) {
			TcpListener l = new TcpListener(IPAddress.Loopback, port);
			l.Start();
			new Thread(() => {
				try {
					while (true) {
						TcpClient c = l.AcceptTcpClient();
						ThreadPool.QueueUserWorkItem(_ => {
							using (c) {
								try {
									c.ReceiveTimeout = 40000;
									serve(c);
								} catch (Exception e) {
									Console.WriteLine("connection failed: " + e.Message);
								}
							}
						});
					}
				} catch (SocketException) {
				} catch (ObjectDisposedException) {
				}
			}) { IsBackground = true }.Start();
			return l;
		}

		// A console line "close [reason]" pushes a Close event to every connected user, any other line an Inform with that message.
		public void Push(string line) {
			JsonObject prms = new JsonObject();
			JsonObject evt = new JsonObject();
			if (line.StartsWith("close")) {
				evt.Put("funcId", "Close");
				prms.Put("reason", line.Length > 6 ? line.Substring(6) : "force");
			} else {
				evt.Put("funcId", "Inform");
				prms.Put("message", line.StartsWith("inform ") ? line.Substring(7) : line);
			}
			evt.Put("params", prms);
			lock (this) {
				foreach (User u in Sessions.Values) {
					u.Events.Enqueue(evt);
				}
			}
		}

		private void ServeSocket(TcpClient c) {
			Stream s = c.GetStream();
			GFPacket p = GFPacket.Receive(s, 40000, this, false, false, false, false);
			JsonObject body = (JsonObject)p.GetJsn();
			User user;
			lock (this) {
				Sessions.TryGetValue(p.GetPser(), out user);
			}
			// a session this server does not know (it ended, or the server restarted) is closed: the client's socket is then dead
			if (user == null && p.GetPser() != 0 && (p.GetPkind() == GFPacket.GFN_PKT_REQUEST || p.GetPkind() == GFPacket.GFN_PKT_CHECK)) {
				Send(s, GFPacket.GFN_PKT_CLOSE, p.GetPser(), p, null);
				return;
			}
			switch (p.GetPkind()) {
			case GFPacket.GFN_PKT_CONN:
				JsonObject conn = Connect(body.GetString("priId"), out user);
				Send(s, GFPacket.GFN_PKT_ACCEPT, user.SessKey, p, conn);
				break;
			case GFPacket.GFN_PKT_REQUEST:
				Send(s, GFPacket.GFN_PKT_RESPONSE, p.GetPser(), p, Dispatch(user, (JsonArray)body.Get("requests")));
				while (user != null && NextEvent(user) is JsonObject evt) {
					Send(s, GFPacket.GFN_PKT_EVENT, p.GetPser(), p, evt);
				}
				break;
			case GFPacket.GFN_PKT_CHECK:
				if (user != null && NextEvent(user) is JsonObject ev) {
					Send(s, GFPacket.GFN_PKT_RESPONSE, p.GetPser(), p, ev);
				}
				break;
			case GFPacket.GFN_PKT_CLOSE:
				lock (this) {
					Sessions.Remove(p.GetPser());
				}
				Send(s, GFPacket.GFN_PKT_CLOSE, p.GetPser(), p, null);
				break;
			}
		}

		private static void Send(Stream s, char kind, long pser, GFPacket req, Json body) {
			new GFPacket(kind, pser, req.GetPser(), body, false, false, false, false).Send(s, 0);
		}

		private JsonObject NextEvent(User user) {
			lock (this) {
				return user.Events.Count > 0 ? user.Events.Dequeue() : null;
			}
		}

		private JsonObject Connect(string priId, out User user) {
			lock (this) {
				if (!UsersByPriId.TryGetValue(priId, out user)) {
					user = new User();
					user.UserKey = nextUserKey++;
					user.PriId = priId;
					user.UserId = "DORREVIK_" + user.UserKey;
					user.Name = priId;
					user.CustKey = "" + (900000 + user.UserKey);
					Users[user.UserKey] = user;
					UsersByPriId[priId] = user;
					OnNewUser(user);
				}
				Sessions.Remove(user.SessKey);
				user.SessKey = ((long)rnd.Next(1, int.MaxValue) << 16) | (uint)rnd.Next(0, 0x10000);
				Sessions[user.SessKey] = user;
				user.RecKey = "" + nextRecKey++;
				user.StayMon = Now.ToString("yyyyMM");
				user.StayLoginKey = user.SessKey.ToString("x");
			}
			JsonObject u = new JsonObject();
			u.Put("userKey", user.UserKey);
			u.Put("userId", user.UserId);
			JsonArray us = new JsonArray();
			us.Add(u);
			JsonObject env = new JsonObject();
			env.Put("webHost", "http://127.0.0.1:" + HttpPort);
			env.Put("webBase", WebBase);
			env.Put("appVer", "1.0.0");
			JsonObject conn = new JsonObject();
			conn.Put("users", us);
			conn.Put("name", user.Name);
			conn.Put("custKey", user.CustKey);
			conn.Put("recKey", user.RecKey);
			conn.Put("stayMon", user.StayMon);
			conn.Put("stayLoginKey", user.StayLoginKey);
			conn.Put("envVars", env);
			return conn;
		}

		private JsonObject Dispatch(User user, JsonArray reqs) {
			JsonArray results = new JsonArray();
			bool all = true;
			lock (this) {
				Dictionary<string, int> goods = user == null ? null : new Dictionary<string, int>(user.Goods);
				for (int i = 0; i < reqs.Size(); i++) {
					JsonObject req = (JsonObject)reqs.Get(i);
					JsonObject prms = (JsonObject)req.Get("params") ?? new JsonObject();
					string key = req.GetString("svcId") + ":" + req.GetString("funcId");
					User u = user;
					if (u == null && prms.GetString("userKey") != null) {
						Users.TryGetValue(prms.GetInt("userKey"), out u);
					}
					Results = new JsonObject();
					Json r = null;
					Handler h;
					if (u != null && functions.TryGetValue(key, out h)) {
						try {
							r = h(u, prms);
						} catch (Exception e) {
							Console.WriteLine(key + " failed: " + e);
						}
					} else {
						Console.WriteLine((u == null ? "no user for " : "no function ") + key);
					}
					if (r != null) {
						Results.Put("result", r);
					}
					JsonObject entry = new JsonObject();
					entry.Put("svcId", req.GetString("svcId"));
					entry.Put("funcId", req.GetString("funcId"));
					entry.Put("success", r != null);
					entry.Put("results", Results);
					results.Add(entry);
					all &= r != null;
				}
				if (!all && goods != null) {
					user.Goods = goods;	// a failed batch leaves the goods as they were
				}
			}
			JsonObject res = new JsonObject();
			res.Put("success", all);
			res.Put("dateTime", Date(Now));
			res.Put("results", results);
			return res;
		}

		private void ServeHttp(TcpClient c) {
			Stream s = c.GetStream();
			string head = "";
			while (!head.EndsWith("\r\n\r\n")) {
				int b = s.ReadByte();
				if (b < 0) {
					return;
				}
				head += (char)b;
			}
			string[] lines = head.Split("\r\n");
			string[] rl = lines[0].Split(' ');
			string path = Uri.UnescapeDataString(rl[1].Split('?')[0]);
			int len = 0;
			foreach (string l in lines) {
				if (l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) {
					len = int.Parse(l.Substring(15).Trim());
				}
			}
			byte[] body = new byte[len];
			for (int n = 0; n < len; ) {
				int k = s.Read(body, n, len - n);
				if (k <= 0) {
					break;
				}
				n += k;
			}
			byte[] res = null;
			string prefix = "/" + WebBase + "china/";
			if (rl[0] == "POST" && path == "/webportal-api/bigdata/insertLog") {
				Console.WriteLine("weblog: " + Encoding.UTF8.GetString(body));
				lock (WebLogs) {
					WebLogs.Add(Encoding.UTF8.GetString(body));
				}
				res = new byte[0];
			} else if (rl[0] == "GET" && path.StartsWith(prefix) && path.IndexOf('/', prefix.Length) > 0) {
				string file = Path.Combine(DataDir, "AssetBundles", path.Substring(path.IndexOf('/', prefix.Length) + 1));
				if (File.Exists(file)) {
					res = File.ReadAllBytes(file);
				}
			}
			string status = res != null ? "200 OK" : "404 Not Found";
			res = res ?? new byte[0];
			byte[] h = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + res.Length + "\r\nContent-Type: application/octet-stream\r\nConnection: close\r\n\r\n");
			s.Write(h, 0, h.Length);
			s.Write(res, 0, res.Length);
		}
	}
}
