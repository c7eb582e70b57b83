using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using RenraVio.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenraVio.Tests
{
	/// <summary>Starts the game as the example host does, on a fresh data folder, against the
	/// server stand-in run as its own process on a free loopback port (one port for the whole run,
	/// as the game reads its server address once).</summary>
	public static class TestGame
	{
		static Process server;
		static int port;

		public static string ServerUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		static int Port
		{
			get
			{
				if (port == 0)
				{
					var listener = new TcpListener(IPAddress.Loopback, 0);
					listener.Start();
					port = ((IPEndPoint)listener.LocalEndpoint).Port;
					listener.Stop();
				}
				return port;
			}
		}

		public static string NewDataFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "renravio-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>A fresh start of the game on the data folder (a new one when null).</summary>
		public static string Start(string dataFolder = null)
		{
			Application.logToConsole = false;
			dataFolder = dataFolder ?? NewDataFolder();
			Host.Start(dataFolder, ServerUrl);
			return dataFolder;
		}

		/// <summary>Runs the server stand-in (again); a restart forgets its accounts and keys.</summary>
		public static void StartServer(params string[] options)
		{
			StopServer();
			string dll = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "GameServer", "bin",
				new DirectoryInfo(AppContext.BaseDirectory).Parent.Parent.Name, "net10.0", "GameServer.dll");
			var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
			info.ArgumentList.Add(dll);
			info.ArgumentList.Add("--port");
			info.ArgumentList.Add(Port.ToString());
			foreach (string option in options) info.ArgumentList.Add(option);
			server = Process.Start(info);
			string line;
			while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
			server.OutputDataReceived += (sender, e) => { };
			server.BeginOutputReadLine();
		}

		public static void StopServer()
		{
			if (server == null) return;
			server.Kill();
			server.WaitForExit();
			server = null;
		}

		/// <summary>Runs frames until the condition holds; fails the test when it never does.</summary>
		public static void RunUntil(Func<bool> condition, float seconds = 60, string what = "the condition")
		{
			Assert.True(PlayerLoop.RunUntil(condition, seconds), "Timed out waiting for " + what);
		}
	}
}
