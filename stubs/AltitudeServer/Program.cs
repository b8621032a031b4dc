// Stand-in for the game's platform server: the console start, `AltitudeServer <port> [min-version]`.
using System;
using System.Threading;

namespace AltitudeServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], out port) || port < 0 || port > 65535)
			{
				Console.Error.WriteLine("usage: AltitudeServer <port> [min-version]   (port 0 picks a free one; min-version 1.0 by default)");
				return 2;
			}

			var server = args.Length == 2 ? new Server(port, args[1]) : new Server(port);
			server.Start();
			Console.WriteLine("AltitudeServer listening on http://127.0.0.1:" + server.Port);

			// Runs until the process is ended (Ctrl+C or a signal).
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
