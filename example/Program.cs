// The host's part: starts the game on the engine stand-in and reads typed commands, one a line.
// Options: --server URL (the game server's address, sets AppConfig.serverUrl), --data FOLDER
// (the data folder, persistentDataPath), --scene NAME (the first scene: Menu, Battle or Facebook).
using System;
using System.IO;
using UnityEngine;

namespace RenraVio.Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string server = null;
			string data = Path.Combine(Path.GetTempPath(), "RenraVio");
			string scene = "Menu";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--server": server = args[i + 1]; break;
					case "--data": data = args[i + 1]; break;
					case "--scene": scene = args[i + 1]; break;
					default:
						Console.Error.WriteLine("Usage: RenraVio.Example [--server URL] [--data FOLDER] [--scene Menu|Battle|Facebook]");
						return 2;
				}
			}
			Host.Start(data, server, scene);
			PlayerLoop.Run(Host.Slice);
			string line;
			while (!Application.quitRequested && (line = Console.ReadLine()) != null)
			{
				if (line.Trim() == "quit") break;
				Console.WriteLine("> " + line);
				string output = Host.Execute(line);
				if (output.Length > 0) Console.Write(output.EndsWith("\n") ? output : output + "\n");
			}
			return 0;
		}
	}
}
