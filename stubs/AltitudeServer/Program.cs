// Stand-in for the game's platform server: the console start, `AltitudeServer <port> [--min-version X] [--award-gems N]`.
using System;
using System.Threading;

namespace AltitudeServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = -1;
			string minVersion = "1.0";
			int awardGems = 5;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--min-version" && i + 1 < args.Length)
					minVersion = args[++i];
				else if (args[i] == "--award-gems" && i + 1 < args.Length && int.TryParse(args[i + 1], out awardGems))
					i++;
				else if (port < 0 && int.TryParse(args[i], out int p) && p >= 0 && p <= 65535)
					port = p;
				else
				{
					Console.Error.WriteLine("usage: AltitudeServer <port> [--min-version X] [--award-gems N]   (port 0 picks a free one)");
					return 2;
				}
			}
			if (port < 0)
			{
				Console.Error.WriteLine("usage: AltitudeServer <port> [--min-version X] [--award-gems N]   (port 0 picks a free one)");
				return 2;
			}

			var server = new Server(port, minVersion, awardGems);
			server.Start();
			Console.WriteLine("AltitudeServer listening on http://127.0.0.1:" + server.Port + " (min version " + minVersion + ", award gems " + awardGems + ")");

			// Runs until the process is ended (Ctrl+C or a signal).
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
