using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using RenraVio.Example;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.EventSystems;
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
			var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
			string dll = Path.Combine(output.Parent.Parent.Parent.Parent.Parent.FullName, "stubs", "GameServer", "bin", output.Parent.Name, "net10.0", "GameServer.dll");
			Assert.True(File.Exists(dll), "No server stand-in at " + dll);
			var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
			info.ArgumentList.Add(dll);
			info.ArgumentList.Add("--port");
			info.ArgumentList.Add(Port.ToString());
			foreach (string option in options) info.ArgumentList.Add(option);
			server = Process.Start(info);
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => StopServer();
			string line;
			while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
			Process running = server;
			System.Threading.Tasks.Task.Run(() => running.StandardOutput.ReadToEnd());
		}

		public static void StopServer()
		{
			if (server == null) return;
			server.Kill();
			server.WaitForExit();
			server = null;
		}

		public static bool IsMenu(UIMenuType type)
		{
			return UIManager.I != null && UIManager.I.Menus.Any(m => m.Type == type && m.gameObject.activeInHierarchy);
		}

		/// <summary>Clicks the object at the path, as the host's click command does.</summary>
		public static void Click(string path)
		{
			GameObject target = Host.Find(path);
			Assert.True(target != null, "Nothing to click at " + path);
			EventSystem.Click(target);
			PlayerLoop.Run(Host.Slice);
		}

		/// <summary>A fresh start that plays as a guest up to the main menu, closing any feedback;
		/// the new guest's tutorial is then finished through the game's own call, unless inTutorial.</summary>
		public static string EnterAsGuest(string dataFolder = null, bool inTutorial = false)
		{
			dataFolder = Start(dataFolder);
			RunUntil(() => Host.Find("SplashScreen/buttonsPanelGO/PlayAsGuestButton") != null, 60, "the splash buttons");
			Click("SplashScreen/buttonsPanelGO/PlayAsGuestButton");
			RunUntilMainMenuClosingFeedback();
			if (!inTutorial) FinishTutorial();
			return dataFolder;
		}

		/// <summary>Once the first step shows (so that it has started what it starts), ends the
		/// tutorial as its last step does.</summary>
		static void FinishTutorial()
		{
			RunUntil(() => TutorialController.I.tutorialPanel.textAreaRect.gameObject.activeInHierarchy, 10, "the tutorial's first step");
			RunRoutine(DataManager.I.profileManager.FinishTutorialCO(), 30, "the tutorial's end");
		}

		/// <summary>Runs one of the game's coroutines, as the game starts them, to its end.</summary>
		public static void RunRoutine(System.Collections.IEnumerator routine, float seconds, string what)
		{
			bool done = false;
			DataManager.I.StartCoroutine(Then());
			RunUntil(() => done, seconds, what);

			System.Collections.IEnumerator Then()
			{
				yield return routine;
				done = true;
			}
		}

		public static void RunUntilMainMenu()
		{
			RunUntil(() => IsMenu(UIMenuType.MainMenu) && !UIManager.I.IsAnyModalOpen(), 30, "the main menu");
		}

		public static void RunUntilMainMenuClosingFeedback()
		{
			RunUntil(() =>
			{
				if (IsMenu(UIMenuType.StatusFeedback)) Click("StatusFeedback");
				return IsMenu(UIMenuType.MainMenu) && !UIManager.I.IsAnyModalOpen();
			}, 60, "the main menu");
		}

		/// <summary>A name and password sent from the login screen.</summary>
		public static void LogIn(string user, string password)
		{
			Host.Execute("type LoginScreen/userInputFieldUI " + user);
			Host.Execute("type LoginScreen/passwordInputFieldUI " + password);
			Click("LoginScreen/LoginButton");
		}

		/// <summary>Runs frames until the condition holds; fails the test when it never does.</summary>
		public static void RunUntil(Func<bool> condition, float seconds = 60, string what = "the condition")
		{
			Assert.True(PlayerLoop.RunUntil(condition, seconds), "Timed out waiting for " + what);
		}
	}
}
