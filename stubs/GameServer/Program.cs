// Stand-in for the game's server: starts it on 127.0.0.1:<port> and runs until stopped (Ctrl+C or SIGTERM).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: GameServer <port>   (reads the cipher key from SYSB_STRING_7145493)");
				return 2;
			}
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SYSB_STRING_7145493")))
			{
				Console.Error.WriteLine("SYSB_STRING_7145493 is not set");
				return 2;
			}
			var server = new Server();
			server.Start(port);
			Console.WriteLine("[server] listening on " + server.BaseAddress);
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
			done.Wait();
			server.Stop();
			return 0;
		}
	}
}
