/*
 * Runs the game against a local server whose sheets folder can hold newer copies of the config and
 * collection sheets, and checks when the client takes them. NewerSheets builds that folder from
 * the shipped resources with both version numbers raised from 1 to 2, a lower level-two threshold
 * and one extra unit. PlayAsGuest waits for the splash buttons and enters as guest, and the sync
 * message is awaited after that. The tests then read the collection, the unit list, the saved
 * sheet files and the experience curve to tell which sheets are in use.
 */
using System.IO;
using RenraVio.Battle;
using RenraVio.Example;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RenraVio.Tests
{
	public class DataSyncTests
	{
		const string GuestButton = "SplashScreen/buttonsPanelGO/PlayAsGuestButton";

		/// <summary>A folder for the server's --sheets: the shipped AppConfig with higher appconfig and
		/// collection versions and a cheaper level 2, and the shipped collection with one more unit.
		/// A request for any other sheet finds no file there and fails.</summary>
		static string NewerSheets()
		{
			string folder = TestGame.NewDataFolder();
			string appConfig = Resources.Load<TextAsset>("Sheets/AppConfig").text;
			// Each Replace needs the exact tab-separated key and value of the shipped sheet; if
			// that text is not found, string.Replace leaves the sheet unchanged and the versions
			// stay equal.
			File.WriteAllText(Path.Combine(folder, "AppConfig.txt"),
				appConfig.Replace("version_appconfig\t1", "version_appconfig\t2").Replace("version_collection\t1", "version_collection\t2").Replace("expToReachLevelTwo\t100", "expToReachLevelTwo\t40"));
			File.WriteAllText(Path.Combine(folder, "Collection.txt"),
				Resources.Load<TextAsset>("Sheets/Collection").text.TrimEnd() + "\nNyra\tSelmebex\tNY\tIce\tx\t\tx\tx\tx\t25\t\n");
			return folder;
		}

		static void PlayAsGuest()
		{
			TestGame.RunUntil(() => Host.Find(GuestButton) != null, 60, "the splash buttons");
			TestGame.Click(GuestButton);
		}

		[Fact]
		public void NewerServerSheetsReplaceTheLocalOnesAndTheGameRestartsOnThem()
		{
			TestGame.StartServer("--sheets", NewerSheets());
			string folder = TestGame.Start();
			PlayAsGuest();
			// Until the close button is pressed the old collection is still in use; the restart on
			// the downloaded sheets follows the close.
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.StatusFeedback), 30, "the sync message");
			Assert.Contains("(O05)", Host.Find("StatusFeedback/errorPanelGO/errorText").GetComponent<Text>().text);
			Assert.False(DataManager.I.collectionManager.HasItem("Nyra"));
			TestGame.Click("StatusFeedback/closeButton");
			TestGame.RunUntil(() => GameManager.I.Loaded && Host.Find(GuestButton) != null, 60, "the restart");
			Assert.True(DataManager.I.collectionManager.HasItem("Nyra"));
			Assert.Contains(DataManager.I.unitManager.UnitDatas, u => u.ItemKey == "Nyra");

			string saved = Path.Combine(folder, "Sheets", "Collection.txt");
			var written = File.GetLastWriteTimeUtc(saved);
			// A second guest entry finds equal versions, so the saved collection file keeps its
			// write time.
			TestGame.EnterAsGuest(folder);
			Assert.True(DataManager.I.collectionManager.HasItem("Nyra"));
			Assert.Equal(written, File.GetLastWriteTimeUtc(saved));
			Assert.Equal(3, BattleFormulas.ExperienceToLevel(120));   // level 3 needs 113 on the served curve
		}

		[Fact]
		public void NothingIsDownloadedWhenVersionsAreEqualOrServerConfigIsOff()
		{
			TestGame.StartServer();
			string folder = TestGame.EnterAsGuest();
			Assert.False(Directory.Exists(Path.Combine(folder, "Sheets")));

			TestGame.StartServer("--sheets", NewerSheets());
			folder = TestGame.Start();
			Host.appConfig.retrieveConfigFromServer = false;
			PlayAsGuest();
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.MainMenu), 30, "the main menu");
			Assert.False(Directory.Exists(Path.Combine(folder, "Sheets")));
			Assert.False(DataManager.I.collectionManager.HasItem("Nyra"));
		}
	}
}
