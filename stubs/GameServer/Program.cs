// Stands in for the game's server process: starts the socket (9651) and HTTP (9650) on 127.0.0.1; typed lines push events.
using System;
using System.Threading;

namespace GameServer {
	public static class Program {
		public static void Main(string[] args) {
			int socketPort = Port(args, 0, "PANDA_SOCKET_PORT", 9651);
			int httpPort = Port(args, 1, "PANDA_HTTP_PORT", 9650);
			Server server = new Server(socketPort, httpPort);
			server.Start();
			Console.WriteLine("game server on 127.0.0.1:" + server.SocketPort + ", http on 127.0.0.1:" + server.HttpPort + " (type \"close [reason]\" or a message)");
			string line;
			while ((line = Console.ReadLine()) != null) {
				if (line.Trim().Length > 0) {
					server.Push(line.Trim());
				}
			}
			Thread.Sleep(Timeout.Infinite);
		}

		private static int Port(string[] args, int idx, string env, int def) {
			string v = args.Length > idx ? args[idx] : Environment.GetEnvironmentVariable(env);
			return string.IsNullOrEmpty(v) ? def : int.Parse(v);
		}
	}
}
