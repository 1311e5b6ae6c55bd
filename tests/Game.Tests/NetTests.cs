/*
 * Tests the client networking layer: JSON values, the packet codec, the CLS, TCP and UDP clients,
 * the HTTP resource fetcher, a socket connect with a timeout and the thread wrapper. Each network
 * test runs its own server on loopback, either the game server from the server assembly or a
 * listener on a port the system picks that plays the server side by hand with GFPacket. Callbacks
 * and events may arrive on other threads, so results come back through ManualResetEventSlim and
 * every wait has a timeout.
 */
extern alias server;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TORLATIA.Net.CSGFNet;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;
using Xunit;
using Server = server::GameServer.Server;

public class NetTests {
	[Fact]
	public void JsonParsesPrintsBackAndReadsLeniently() {
		// Holds a string, a number, a nested array, a null and non-ASCII text, so printing back
		// must keep key order, types and characters exactly.
		string text = "{\"a\":\"12\",\"b\":7,\"c\":[1,\"2.5\",{\"d\":true}],\"e\":null,\"f\":\"乐宝\"}";
		JsonObject o = (JsonObject)Json.Parse(text);
		Assert.Equal(text, o.ToJsonString());
		// Getters convert between types: "12" reads as 12, 7 reads as "7", and a missing key or a
		// JSON null both give null.
		Assert.Equal(12, o.GetInt("a"));
		Assert.Equal("7", o.GetString("b"));
		Assert.Null(o.GetString("missing"));
		Assert.Null(o.Get("missing"));
		Assert.Null(o.GetString("e"));
		JsonArray c = (JsonArray)o.Get("c");
		Assert.Equal("1", c.GetString(0));
		Assert.Equal(2.5f, c.GetFloat(1));
		Assert.True(((JsonObject)c.Get(2)).GetBoolean("d"));
		// A value cut off after the colon must throw rather than yield a partial object.
		Assert.Throws<JsonException>(() => JsonParser.Parse("{\"a\":"));
	}

	[Theory]
	[InlineData(false, false, false)]
	[InlineData(true, false, false)]
	[InlineData(false, true, false)]
	[InlineData(true, true, true)]
	public void PacketHeaderAndBodyRoundTrip(bool isEnc, bool isZip, bool isEncZip) {
		JsonObject body = new JsonObject();
		body.Put("funcId", "Inform");
		byte[] raw = new GFPacket('S', 0x1234abcdL, 5, body, isEnc, false, isZip, isEncZip).Serialize();
		// The header stays readable whatever the flags: kind 'S', the 16 hex digits of 0x1234abcd,
		// then 0000000000000005 for 5, then 00.
		Assert.StartsWith("S000000001234abcd000000000000000500", Encoding.ASCII.GetString(raw));
		// "Inform" shows in the raw bytes exactly when neither encryption nor compression is on.
		Assert.Equal(isEnc || isZip, !Encoding.ASCII.GetString(raw).Contains("Inform"));
		// Receive gets the same flags as the sender, since the header alone is not used here to
		// tell how to decode the body.
		GFPacket p = GFPacket.Receive(new MemoryStream(raw), 1000, null, isEnc, false, isZip, isEncZip);
		Assert.Equal('S', p.GetPkind());
		Assert.Equal(0x1234abcdL, p.GetPser());
		Assert.Equal(5, p.GetRser());
		Assert.Equal("{\"funcId\":\"Inform\"}", p.GetJsn().ToJsonString());
	}

	/// <summary>
	/// Keeps the last pushed event and signals it, so a test thread can wait for an event delivered
	/// on another thread.
	/// </summary>
	class Events : IGFNetEventHandler {
		public Json last;
		public ManualResetEventSlim got = new ManualResetEventSlim();
		public void EventReceived(Json data) { last = data; got.Set(); }
		public Json RequestReceived(Json data) { return null; }
		public void ExceptionOccurred(Exception e) { }
		public void ConnectionClosed() { }
	}

	/// <summary>
	/// Wraps one SNG request with appId 6000 in a "requests" array and waits up to 10 s for the
	/// callback, failing the test if it never comes.
	/// </summary>
	static JsonObject Call(GFNet net, string funcId) {
		JsonObject prms = new JsonObject();
		prms.Put("appId", "6000");
		JsonObject req = new JsonObject();
		req.Put("svcId", "SNG");
		req.Put("funcId", funcId);
		req.Put("params", prms);
		JsonArray reqs = new JsonArray();
		reqs.Add(req);
		JsonObject body = new JsonObject();
		body.Put("requests", reqs);
		JsonObject res = null;
		ManualResetEventSlim done = new ManualResetEventSlim();
		net.Request(body, r => { res = (JsonObject)r; done.Set(); });
		Assert.True(done.Wait(10000));
		return res;
	}

	[Fact]
	public void ClsClientConnectsRequestsAndGetsEvents() {
		Server srv = new Server(0, 0);
		srv.Start();
		try {
			Events events = new Events();
			GFNet net = GFNet.Create("127.0.0.1", srv.SocketPort, GFNetType.CLS, events, 10000, true, true, true);
			JsonObject info = new JsonObject();
			info.Put("priId", "ALI_tester");
			JsonObject conn = null;
			// conn is read straight after Connect returns, so this test relies on the callback
			// having run by then.
			net.Connect(info, r => conn = (JsonObject)r);
			Assert.True(net.IsRunning());
			Assert.Equal("1001", ((JsonObject)((JsonArray)conn.Get("users")).Get(0)).GetString("userKey"));
			JsonObject env = (JsonObject)conn.Get("envVars");
			// The server's env vars must join into its own HTTP resource address, using the port
			// it reports after starting.
			Assert.Equal("http://127.0.0.1:" + srv.HttpPort + "/res/", env.GetString("webHost") + "/" + env.GetString("webBase"));

			JsonObject ok = Call(net, "CheckMaintenance");
			Assert.True(ok.GetBoolean("success"));
			// A length of 14 fits a timestamp written as digits only, such as year to seconds.
			Assert.Equal(14, ok.GetString("dateTime").Length);
			JsonObject entry = (JsonObject)((JsonArray)ok.Get("results")).Get(0);
			Assert.NotNull(((JsonObject)entry.Get("results")).Get("result"));

			// Queues a close event now; it is expected to reach the handler after the next
			// request.
			srv.Push("close force");
			// An unknown function fails both at the top level and in its own result entry.
			JsonObject bad = Call(net, "NoSuchFunc");
			Assert.False(bad.GetBoolean("success"));
			Assert.False(((JsonObject)((JsonArray)bad.Get("results")).Get(0)).GetBoolean("success"));
			Assert.True(events.got.Wait(10000));
			Assert.Equal("{\"funcId\":\"Close\",\"params\":{\"reason\":\"force\"}}", events.last.ToJsonString());
		} finally {
			srv.Stop();
		}
	}

	// a main loop's context, as the player's: what other threads send to it runs between frames (a frame holds the lock)
	class Loop : SynchronizationContext {
		public override void Send(SendOrPostCallback d, object state) { lock (this) d(state); }
	}

	/// <summary>
	/// Sleeps 100 ms on the wrapped thread, so the join really has to wait.
	/// </summary>
	class Pause : ThreadWrapper {
		public override void Run() { Thread.Sleep(100); }
	}

	[Fact]
	public void WrappedThreadRunsBesideTheMainLoopThatJoinsIt() {
		Task main = Task.Run(() => {
			Loop loop = new Loop();
			SynchronizationContext.SetSynchronizationContext(loop);
			// Holding the loop's lock while joining means any Send from the wrapped thread to this
			// context would block forever, so finishing within 5 s shows the thread never needs
			// the main loop.
			lock (loop) {
				Pause t = new Pause();
				t.Start();
				t.Join();
			}
		});
		Assert.True(main.Wait(5000));
	}

	[Fact]
	public void ClsRequestClosedUnansweredEndsInError() {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		// Each accepted connection gets one packet read; only the first gets an ACCEPT, later ones
		// are closed unanswered. Stopping the listener makes Accept throw, which ends the thread.
		new Thread(() => {
			try {
				bool first = true;
				while (true) {
					using (TcpClient c = l.AcceptTcpClient()) {
						GFPacket.Receive(c.GetStream(), 1000, null, false, false, false, false);
						if (first) new GFPacket(GFPacket.GFN_PKT_ACCEPT, 7, 0, new JsonObject(), false, false, false, false).Send(c.GetStream(), 0);
						first = false;
					}
				}
			} catch (Exception) { }
		}) { IsBackground = true }.Start();
		try {
			// A 2000 ms timeout is well under Call's 10 s wait, so the request must end in an
			// error reply instead of hanging.
			GFNet net = GFNet.Create("127.0.0.1", ((IPEndPoint)l.LocalEndpoint).Port, GFNetType.CLS, new Events(), 2000, true, true, false);
			net.Connect(new JsonObject(), r => { });
			Assert.False(Call(net, "CheckMaintenance").GetBoolean("success"));
		} finally {
			l.Stop();
		}
	}

	// The TCP, UDP and HTTP clients of the framework, against plain servers on this machine.
	static Task Serve(TcpListener l, string response) {
		return Task.Run(() => {
			using TcpClient c = l.AcceptTcpClient();
			NetworkStream ns = c.GetStream();
			StreamReader r = new StreamReader(ns);
			// Reads the request up to its blank line; the response goes out without waiting for a
			// body.
			while (r.ReadLine() is string line && line.Length > 0) {
			}
			byte[] b = Encoding.ASCII.GetBytes(response);
			ns.Write(b, 0, b.Length);
			// Keeps the connection open until the client closes it, so the client must end the
			// body by its length or chunks, not at end of stream.
			ns.ReadByte();
		});
	}

	[Theory]
	[InlineData("content-length: 5\r\n\r\nhello")]
	[InlineData("transfer-encoding: chunked\r\n\r\n5\r\nhello\r\n0\r\n\r\n")]
	public void HttpReadsLowercaseHeaderNames(string rest) {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		Serve(l, "HTTP/1.1 200 OK\r\n" + rest);
		// Both header forms are lower case, so the client must match header names without regard
		// to case.
		byte[] got = GFNetHTTP.GetResource("http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/x", 5000);
		Assert.Equal("hello", Encoding.ASCII.GetString(got));
		l.Stop();
	}

	[Fact]
	public void HttpsOffersTls12OrLater() {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		Task.Run(() => GFNetHTTP.GetResource("https://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/", 5000));
		Task<TcpClient> accept = l.AcceptTcpClientAsync();
		Assert.True(accept.Wait(5000));
		using TcpClient c = accept.Result;
		c.ReceiveTimeout = 5000;
		// 11 bytes cover the 5-byte TLS record header and the handshake type, length and client
		// version that follow.
		byte[] hello = new byte[11];
		int n = 0, k = 1;
		// Reads until 11 bytes arrive or the stream ends (k of 0).
		while (n < hello.Length && k > 0) {
			n += k = c.GetStream().Read(hello, n, hello.Length - n);
		}
		// a TLS handshake record holding a ClientHello whose version is 3.3 (TLS 1.2; TLS 1.3 offers itself as 1.2 here)
		Assert.Equal(new byte[] { 0x16, 1, 3, 3 }, new byte[] { hello[0], hello[5], hello[9], hello[10] });
		l.Stop();
	}

	[Fact]
	public void ConnectGivesUpAtItsTimeoutWhenTheHostDoesNotAnswer() {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		// A zero backlog and no Accept: the four pending connects below take up the queue, so the
		// tested connect gets no answer.
		l.Start(0);
		IPEndPoint ep = (IPEndPoint)l.LocalEndpoint;
		for (int i = 0; i < 4; i++) {
			new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp).ConnectAsync(ep);
		}
		Thread.Sleep(200);
		Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		Task<bool> conn = Task.Run(() => sock.ConnectTimeouted("127.0.0.1", ep.Port, 500));
		Assert.True(conn.Wait(5000));
		// Returning false within 5 s shows the 500 ms limit was kept.
		Assert.False(conn.Result);
		l.Stop();
	}

	[Fact]
	public void UdpConnectReachesAnIPv6HostAndClosesWhenItTimesOut() {
		using UdpClient srv = new UdpClient(new IPEndPoint(IPAddress.IPv6Loopback, 0));
		srv.Client.ReceiveTimeout = 5000;
		GFNet net = GFNet.Create("::1", ((IPEndPoint)srv.Client.LocalEndPoint).Port, GFNetType.UDP, new Events(), 300, true, true, false);
		// The server never replies, so connecting must fail once the 300 ms timeout passes.
		Assert.Throws<GFNetException>(() => net.Connect(new JsonObject(), r => { }));
		IPEndPoint from = null;
		// The first datagram the client sent starts with 'C'.
		Assert.Equal((byte)'C', srv.Receive(ref from)[0]);
		new UdpClient(from).Dispose(); // the client's port is free again
	}

	/// <summary>
	/// Redeclares the interface so calls through IGFNetEventHandler reach the new EventReceived
	/// instead of the base one.
	/// </summary>
	class Closer : Events, IGFNetEventHandler {
		public GFNet net;
		public Thread closer;
		public ManualResetEventSlim closing = new ManualResetEventSlim();
		public new void EventReceived(Json data) {
			closer = new Thread(net.Close) { IsBackground = true };
			closer.Start();
			closing.Set();
			// lets Close take the lock this event holds, then waits for it again, as for a packet read meanwhile
			Monitor.Wait(net, 500);
		}
	}

	[Fact]
	public void TcpCloseWhileAnEventWaitsDoesNotDeadlock() {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		Task.Run(() => {
			using TcpClient c = l.AcceptTcpClient();
			Stream s = c.GetStream();
			GFPacket.Receive(s, 5000, null, false, false, false, false);
			// An ACCEPT and then at once an event, so the event arrives while the client is
			// connected.
			new GFPacket(GFPacket.GFN_PKT_ACCEPT, 1, 1, new JsonObject(), false, false, false, false).Send(s, 5000);
			new GFPacket(GFPacket.GFN_PKT_EVENT, 2, 0, new JsonObject(), false, false, false, false).Send(s, 5000);
			s.ReadByte();
		});
		Closer h = new Closer();
		h.net = GFNet.Create("127.0.0.1", ((IPEndPoint)l.LocalEndpoint).Port, GFNetType.TCP, h, 5000, true, true, false);
		h.net.Connect(new JsonObject(), r => { });
		Assert.True(h.closing.Wait(5000));
		// The closer thread ending within 5 s shows Close got through while the event handler was
		// waiting on the same lock.
		Assert.True(h.closer.Join(5000));
		l.Stop();
	}

	[Fact]
	public void TcpReconnectsWhenTheServerDropsTheConnection() {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		Task.Run(() => {
			// The first connection is answered and then dropped at the end of its iteration; only
			// the second, after the client reconnects, sends an event.
			for (int i = 0; i < 2; i++) {
				using TcpClient c = l.AcceptTcpClient();
				Stream s = c.GetStream();
				GFPacket.Receive(s, 5000, null, false, false, false, false);
				new GFPacket(GFPacket.GFN_PKT_ACCEPT, 1, 1, new JsonObject(), false, false, false, false).Send(s, 5000);
				if (i == 1) {
					new GFPacket(GFPacket.GFN_PKT_EVENT, 2, 0, Json.Parse("{\"funcId\":\"Inform\"}"), false, false, false, false).Send(s, 5000);
					s.ReadByte();
				}
			}
		});
		Events events = new Events();
		GFNet net = GFNet.Create("127.0.0.1", ((IPEndPoint)l.LocalEndpoint).Port, GFNetType.TCP, events, 5000, true, true, false);
		net.Connect(new JsonObject(), r => { });
		// Inform is sent only on the second connection, so receiving it proves the client
		// reconnected.
		Assert.True(events.got.Wait(5000));
		Assert.Equal("{\"funcId\":\"Inform\"}", events.last.ToJsonString());
		Assert.True(net.IsRunning());
		net.Close();
		l.Stop();
	}
}
