using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using RenraVio.Example;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static RenraVio.Tests.TestGame;

namespace RenraVio.Tests
{
	/// <summary>Jobs 8 (unlock with a code on the unlock screen) and 9 (unlock with shards).</summary>
	public class UnlockTests
	{
		/// <summary>
		/// Path prefixes for the unlock screen's input panel, its reveal panel and a locked
		/// collection item.
		/// </summary>
		const string Insert = "UnlockScreen/insertCodePanelGO/";
		const string Reveal = "UnlockScreen/animationElementPanelGO/";
		const string Locked = "CollectionItem/ItemData/lockedPanelGO/lockedUnitPanel/";

		static string TextAt(string path)
		{
			// The null-conditional makes a missing object yield null, which SendCode reports as
			// "accepted".
			return Host.Find(path)?.GetComponentInChildren<Text>().text;
		}

		/// <summary>From the login screen: registers the name, closes the welcome, main menu.</summary>
		static void LogIn(string user)
		{
			// Every user gets the same password, and a first login with the name shows a welcome
			// feedback screen.
			TestGame.LogIn(user, "secret1");
			RunUntil(() => IsMenu(UIMenuType.StatusFeedback), 30, "the welcome");
			Click("StatusFeedback");
			RunUntilMainMenu();
		}

		static void StartLoggedIn(string user)
		{
			Start();
			RunUntil(() => Host.Find("SplashScreen/buttonsPanelGO/LoginButton") != null, 60, "the splash buttons");
			Click("SplashScreen/buttonsPanelGO/LoginButton");
			LogIn(user);
		}

		/// <summary>Types a code and sends it; returns the error shown, or null when accepted.</summary>
		static string SendCode(string code)
		{
			Host.Execute("type " + Insert + "inputFieldUI " + code);
			Click(Insert + "insertButton");
			// Whichever outcome appears first ends the wait, with a limit of 10 seconds.
			RunUntil(() => Host.Find(Insert + "wrongCodeText") != null || Host.Find(Reveal + "unlockAnimationElement") != null, 10, "the answer to " + code);
			return TextAt(Insert + "wrongCodeText");
		}

		static void OpenCollectionItem(string name)
		{
			Click("MainMenu/CollectionButton");
			RunUntil(() => IsMenu(UIMenuType.Collection) && !UIManager.I.IsAnyModalOpen(), 10, "the collection");
			// First throws when no card shows that name, failing the test before any click.
			UICard card = Host.Find("Collection/List").GetComponentsInChildren<UICard>().First(c => c.nameText.text == name);
			Click(Host.PathOf(card.gameObject));
		}

		[Fact]
		public void CodeRevealsItsUnitsWhichTheCollectionThenShowsUnlocked()
		{
			StartServer();
			StartLoggedIn("alice");
			Click("MainMenu/UnlockButton");
			Assert.Null(SendCode("MIX5E8G2K6P9R4TY"));
			Assert.Equal("Gredd", TextAt(Reveal + "unlockAnimationElement/textName"));
			// Clicking the reveal moves it on to the next unlocked unit: Gredd first, then Ossa.
			Click(Reveal + "unlockAnimationElement");
			RunUntil(() => TextAt(Reveal + "unlockAnimationElement/textName") == "Ossa", 5, "the second reveal");
			Click(Reveal + "BackButton");
			// The input returns to its placeholder after going back from the reveal.
			RunUntil(() => TextAt(Insert + "inputCodeText") == "Enter your code", 3, "the input");
			Assert.True(DataManager.I.unlockManager.IsUnlocked("GR") && DataManager.I.unlockManager.IsUnlocked("OS"));
			Assert.Contains("c_OS", DataManager.I.GetGameState().Keys);

			Click(Insert + "closeButton");
			OpenCollectionItem("Ossa");
			Assert.NotNull(Host.Find("CollectionItem/ItemData/unlockedPanelGO"));
		}

		[Fact]
		public void GuestIsSentToLogInAndBadCodesShowTheirErrors()
		{
			StartServer();
			EnterAsGuest();
			Click("MainMenu/UnlockButton");
			Assert.False(IsMenu(UIMenuType.UnlockScreen));
			Assert.Equal("Log in first", TextAt("UserConfirmation/titleText"));
			Click("UserConfirmation/buttonAccept");
			RunUntil(() => IsMenu(UIMenuType.LoginScreen), 5, "the login screen");
			LogIn("bob");
			Click("MainMenu/UnlockButton");

			var errors = new List<string>();
			// Collects the last word of each failed-unlock log line; the test expects exactly two
			// entries, in this order.
			System.Action<string, string, LogType> log = (text, stack, type) => { if (text.StartsWith("Failed TryUnlockCode")) errors.Add(text.Split(' ').Last()); };
			Application.logMessageReceived += log;
			try
			{
				Assert.Equal("This code is not valid.", SendCode("ABC-12"));
				PlayerLoop.Run(2);
				Assert.Equal("Enter your code", TextAt(Insert + "inputCodeText"));
				Assert.Equal("This code is not valid.", SendCode("ZZZ1234567890ABC"));
				PlayerLoop.Run(2);
				Assert.Null(SendCode("KRA2F6H9J4L1S3UE"));
				RunUntil(() => Host.Find(Reveal + "BackButton") != null, 5, "the reveal");
				Click(Reveal + "BackButton");
				RunUntil(() => TextAt(Insert + "inputCodeText") == "Enter your code", 3, "the input");
				Assert.Equal("This code has already been used.", SendCode("KRA2F6H9J4L1S3UE"));
				Assert.Equal(new[] { "C01", "C02" }, errors);
			}
			finally
			{
				// Removed in finally so that the handler never outlives this test, even when an
				// assert fails.
				Application.logMessageReceived -= log;
			}

			// The server forgets the key: the code's answer logs out to the splash.
			PlayerLoop.Run(2);
			StartServer();
			Assert.Equal("The server had a problem. Please try again later.", SendCode("VOI7B3N5P2R8T6WC"));
			RunUntil(() => IsMenu(UIMenuType.SplashScreen), 5, "the splash");
			Assert.True(DataManager.I.profileManager.AuthKeyIsNull);
		}

		[Fact]
		public void ShardsUnlockAUnitThatThenCountsForTheScoreAndTheButtonRefusesWithoutEnough()
		{
			StartServer();
			EnterAsGuest();
			// Score before the unlock, compared at the end.
			int score = DataManager.I.GetGameState().profile.score;
			// The game earns shards by winning challenges; here the server's state gets them.
			var state = JsonUtility.FromJson<GameState>(JsonUtility.ToJson(DataManager.I.GetGameState()));
			// 35 shards: Gredd costs 20, which leaves 15, and that is below Voidus's 30.
			state.profile.shards = 35;
			// The update is sent with the game's own auth key, so the server applies it to this
			// guest.
			string body = JsonUtility.ToJson(new ProfileManager.GameUpdateInputData { k = DataManager.I.profileManager.AuthKey, gamestatus = state });
			using (var http = new HttpClient())
				Assert.True(http.PostAsync(ServerUrl + "gameupdate", new StringContent(body)).Result.IsSuccessStatusCode);

			OpenCollectionItem("Gredd");
			Assert.Equal("20", TextAt(Locked + "shardsCostForUnlockText"));
			Click(Locked + "UnlockWithShardsButton");
			Click("UserConfirmation/buttonAccept");
			RunUntil(() => Host.Find("CollectionItem/ItemData/unlockedPanelGO") != null, 10, "the unlocked unit");
			Assert.Equal(15, DataManager.I.GetGameState().profile.shards);

			// Voidus costs 30: the button refuses without asking.
			Click("CollectionItem/ItemData/NextButton");
			Assert.Equal("30", TextAt(Locked + "shardsCostForUnlockText"));
			Click(Locked + "UnlockWithShardsButton");
			// Without enough shards no confirmation modal opens.
			Assert.False(UIManager.I.IsAnyModalOpen());

			Click("CollectionItem/BackButton");
			RunUntil(() => IsMenu(UIMenuType.Collection) && !UIManager.I.IsAnyModalOpen(), 10, "the collection");
			// An unlocked unit's card shows its level text in the list.
			Assert.True(Host.Find("Collection/List").GetComponentsInChildren<UICard>().First(c => c.nameText.text == "Gredd").levelText.gameObject.activeSelf);
			Click("Collection/BackButton");
			RunUntilMainMenu();
			Assert.Equal("15", TextAt("MainMenu/Shards"));
			// Unlocking Gredd raised the score above its earlier value.
			Assert.True(int.Parse(TextAt("MainMenu/Score")) > score);
		}
	}
}
