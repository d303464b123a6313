/*
 * Reads the scene name, an optional input file and the --data and --seed options. It starts a Host
 * on the console and passes each input line, from the file or from standard input, to Exec.
 */
using System;
using System.IO;

namespace Play
{
	// dotnet run --project play -- SCENE [INPUT-FILE] [--data FILE] [--seed N]
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = null, input = null, data = null;
			int seed = 0;
			for (int i = 0; i < args.Length; i++)
			{
				// Each option takes the argument after it. The first bare argument is the scene,
				// and any later bare argument replaces the input file.
				if (args[i] == "--data") data = args[++i];
				else if (args[i] == "--seed") seed = int.Parse(args[++i]);
				else if (scene == null) scene = args[i];
				else input = args[i];
			}
			var host = new Host(Console.Out);
			host.Start(scene ?? Host.FirstScene, data, seed);
			using (TextReader reader = input == null ? Console.In : new StreamReader(input))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
					host.Exec(line);
			}
			return 0;
		}
	}
}
