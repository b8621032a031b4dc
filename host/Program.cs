// The start: builds the boot scene, runs its first frame, then reads typed commands from stdin, one a
// line, and answers each on stdout (the engine's log goes to stderr). Time advances only by commands, in
// frames of 1/30 s (see Commands). End of input, "quit" or Application.Quit() ends it.
using System;
using UnityEngine;

namespace LorvinexHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// Application.persistentDataPath: $PERSISTENT_DATA_PATH, else ./persistent (the engine's default).
			Scene.Build();
			Engine.Frame(Commands.FrameTime);
			Console.Out.WriteLine("ready; " + Commands.Help);
			Console.Out.Flush();

			string line;
			while (!Application.quitRequested && (line = Console.In.ReadLine()) != null)
			{
				string answer = Commands.Run(line);
				if (answer.Length > 0)
				{
					Console.Out.WriteLine(answer);
					Console.Out.Flush();
				}
				if (answer == "quit")
				{
					break;
				}
			}
			if (Application.quitRequested)
			{
				Console.Out.WriteLine("quit (the game asked to quit)");
			}
			return 0;
		}
	}
}
