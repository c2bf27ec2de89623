// Stand-in for the game's server: command line start (dotnet run --project stubs/GameServer -- --port 5080 [--catalogue file]).
using System;
using System.Threading;

namespace GameServer {
	public static class Program {
		public static int Main(string[] args) {
			int port = 5080;
			string catalogue = null;
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--catalogue") catalogue = args[i + 1];
			}
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
			using (Server server = Server.Start(port, catalogue)) {
				Console.WriteLine("Game server stand-in listening on " + server.url);
				stop.WaitOne();
			}
			return 0;
		}
	}
}
