/*
 * Takes a guest past the tutorial into the pre-match screen and checks team editing, the enemy
 * preview, difficulty cycling and when a challenge replaces a random match. Team reads the player
 * team from the data model and TeamShown reads the keys of the buttons on screen, so comparing the
 * two checks the screen against the model. ClickSlot and ClickListUnit turn a slot number or a
 * unit key into the path of the object to click.
 */
using System.Globalization;
using System.Linq;
using RenraVio.Battle;
using RenraVio.Example;
using RenraVio.UI;
using Xunit;

namespace RenraVio.Tests
{
	/// <summary>Jobs 10 (team management) and 11 (pre-match, difficulty, challenge).</summary>
	public class PreMatchTests
	{
		/// <summary>
		/// Slot numbers run from 1 to 3, with slot 1 holding the first team unit.
		/// </summary>
		const string Slot = "PreMatch/PlayerTeam/Slot{0}/Unit(Clone)/CardSlot/Card(Clone)";

		/// <summary>A guest at the main menu whose tutorial the game has finished.</summary>
		static void EnterPastTutorial()
		{
			TestGame.StartServer();
			TestGame.EnterAsGuest();
		}

		static void OpenPreMatch(string button)
		{
			TestGame.Click("MainMenu/" + button);
			// The screen counts as open only once the loading modal has closed as well.
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.PreMatch) && !UIManager.I.IsModalOpen(UIMenuType.Loading), 30, "the pre-match");
		}

		static void ClickSlot(int slot) { TestGame.Click(string.Format(Slot, slot)); }

		static void ClickListUnit(string key)
		{
			TestGame.Click(Host.PathOf(UITeamManagement.I.unitList.GetUnitButton(key).gameObject));
		}

		static string[] Team()
		{
			return DataManager.I.teamManager.PlayerTeam.Units.Select(u => u.ItemKey).ToArray();
		}

		static string[] TeamShown()
		{
			return UIPreMatch.I.playerTeamUI.Buttons.Select(b => b.Key).ToArray();
		}

		[Fact]
		public void ManageTeamReplacesSwapsShowsInfoAndCloses()
		{
			EnterPastTutorial();
			ConfigManager.I.appConfig.allUnlocked = true;   // a new guest owns only its three team units
			OpenPreMatch("ArenaButton");

			ClickSlot(1);
			// Tapping a team slot opens the team management modal, and its contextual menu offers
			// Replace but not Use for a unit already in the team.
			Assert.True(UIManager.I.IsModalOpen(UIMenuType.ManageTeam));
			Assert.Null(Host.Find("ContextualMenu/UseButton"));
			TestGame.Click("ContextualMenu/ReplaceButton");
			ClickListUnit("Gredd");
			Assert.Equal(new[] { "Gredd", "Koga", "Zefyr" }, Team());

			ClickSlot(3);
			TestGame.Click("ContextualMenu/ReplaceButton");
			// Replace between slots 3 and 1 swaps their units: Gredd, Koga, Zefyr becomes Zefyr,
			// Koga, Gredd.
			ClickSlot(1);
			Assert.Equal(new[] { "Zefyr", "Koga", "Gredd" }, Team());
			Assert.Equal(Team(), TeamShown());

			TestGame.Click("ManageTeam/CloseButton");
			Assert.False(UIManager.I.IsAnyModalOpen());
			// Closing the modal returns to the pre-match with its fight button.
			Assert.NotNull(Host.Find("PreMatch/Buttons/FightButton"));

			ClickSlot(2);
			TestGame.Click("ContextualMenu/InfoButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.CollectionItem), 5, "the unit's info");
			Assert.Equal("Koga", UISession.I.currentSelectedItem.key);
		}

		[Fact]
		public void UnitAlreadyInTeamCannotBePickedFromTheList()
		{
			EnterPastTutorial();
			ConfigManager.I.appConfig.allUnlocked = true;
			OpenPreMatch("ArenaButton");

			// A list unit already in the team closes an open menu and opens none itself.
			ClickSlot(2);
			// Karak is tapped twice: once while the slot's menu is open and once with no menu
			// open.
			ClickListUnit("Karak");
			Assert.Null(Host.Find("ContextualMenu"));
			ClickListUnit("Karak");
			Assert.Null(Host.Find("ContextualMenu"));

			// A list unit outside the team is offered for use, then placed in the slot tapped next.
			ClickListUnit("Ossa");
			Assert.NotNull(Host.Find("ContextualMenu/UseButton"));
			Assert.Null(Host.Find("ContextualMenu/ReplaceButton"));
			TestGame.Click("ContextualMenu/UseButton");
			ClickSlot(3);
			Assert.Equal(new[] { "Karak", "Koga", "Ossa" }, Team());
			Assert.Equal(Team(), TeamShown());

			// Nor is it a partner for a replace.
			ClickSlot(1);
			TestGame.Click("ContextualMenu/ReplaceButton");
			// Koga already sits in slot 2, so the team stays unchanged.
			ClickListUnit("Koga");
			Assert.Equal(new[] { "Karak", "Koga", "Ossa" }, Team());

			// Offline, the pre-match opened again shows the team that fights.
			TestGame.StopServer();
			TestGame.Click("ManageTeam/CloseButton");
			TestGame.Click("PreMatch/BackButton");
			TestGame.RunUntilMainMenu();
			OpenPreMatch("ArenaButton");
			Assert.Equal(Team(), TeamShown());
		}

		[Fact]
		public void PreMatchShowsEnemiesCyclesDifficultyAndStartsDueChallenge()
		{
			// On a device that writes decimals with a comma, the sheets still read as written.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
			try
			{
				EnterPastTutorial();
				OpenPreMatch("ArenaButton");
				MatchManager match = DataManager.I.matchManager;
				Assert.Equal(MatchType.Random, match.MatchConfig.MatchType);
				var enemies = UIPreMatch.I.enemyTeamUI.Buttons.ToList();
				Assert.Equal(match.EnemyTeam.Units.Select(u => u.ItemKey), enemies.Select(b => b.Key));
				Assert.Equal(3, enemies.Select(b => b.Key).Distinct().Count());
				// Enemy cards in a random match hide their level and cannot be tapped.
				Assert.All(enemies, b => Assert.False(b.Card.levelText.gameObject.activeSelf || b.Card.button.interactable));
				Assert.Null(Host.Find("PreMatch/EnemyTeam/TeamLevel"));
				Assert.Equal("Combat", Host.Find("PreMatch/ChallengeTitle/Text").GetComponent<UnityEngine.UI.Text>().text);

				string[] seen = new[] { "CycleRight", "CycleRight", "CycleLeft", "CycleLeft", "CycleLeft" }.Select(button =>
				{
					TestGame.Click("PreMatch/Options/Difficulty/" + button);
					return match.MatchConfig.Difficulty + " " + Host.Find("Difficulty/textUI").GetComponent<UnityEngine.UI.Text>().text;
				}).ToArray();
				// The difficulties form a ring of Easy, Normal and Hard: from Normal, right gives
				// Hard and then Easy, and left goes back through Hard and Normal to Easy.
				Assert.Equal(new[] { "Hard Difficulty : Hard", "Easy Difficulty : Easy", "Hard Difficulty : Hard", "Normal Difficulty : Normal", "Easy Difficulty : Easy" }, seen);

				TestGame.Click("PreMatch/BackButton");
				TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.MainMenu), 5, "the main menu");
				// Setting the challenge delay to the configured maximum makes the next arena match
				// a challenge.
				DataManager.I.GetGameState().profile.challengedelay = ConfigManager.I.appConfig.battlesBeforeChallengeMax;
				OpenPreMatch("ArenaButton");
				// Opening the pre-match a second time still leaves one handler on the difficulty
				// event.
				Assert.Single(UIPreMatch.I.uiMatchDifficulty.onDifficultyChange.GetInvocationList());
				Assert.Equal(MatchType.Challenge, match.MatchConfig.MatchType);
				Assert.True(UIManager.I.IsModalOpen(UIMenuType.ChallengeScreen));
				Assert.Equal("Challenge 1", Host.Find("ChallengeScreen/ChallengeTitle/Text").GetComponent<UnityEngine.UI.Text>().text);
				Assert.Equal(new[] { "Gredd", "Ossa", "Voidus" }, match.EnemyTeam.Units.Select(u => u.ItemKey));
				Assert.Null(Host.Find("PreMatch/Options/Difficulty"));

				// Tapping the challenge screen closes it and shows the enemy team level and the
				// card levels.
				TestGame.Click("ChallengeScreen");
				Assert.False(UIManager.I.IsAnyModalOpen());
				Assert.NotNull(Host.Find("PreMatch/EnemyTeam/TeamLevel"));
				Assert.All(UIPreMatch.I.enemyTeamUI.Buttons, b => Assert.True(b.Card.levelText.gameObject.activeSelf));
				TestGame.Click("PreMatch/Buttons/FightButton");
				TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.BattleScreen), 5, "the battle screen");
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ChallengeIsDueAfterEnoughBattlesWithStrongEnoughUnits()
		{
			EnterPastTutorial();
			MatchManager match = DataManager.I.matchManager;
			GameState.ProfileState profile = DataManager.I.GetGameState().profile;
			int max = ConfigManager.I.appConfig.battlesBeforeChallengeMax;

			// One battle below the configured minimum no challenge is due; at the maximum one is.
			profile.challengedelay = ConfigManager.I.appConfig.battlesBeforeChallengeMin - 1;
			Assert.False(match.IsNextMatchChallange());
			profile.challengedelay = max;
			Assert.True(match.IsNextMatchChallange());
			profile.challengelevel = 2;   // the sheet's challenge 2 wants level 2; the units are level 1
			Assert.False(match.IsNextMatchChallange());

			// The arena button turns a random match into the due challenge, but never a training.
			profile.challengelevel = 1;
			// A training match keeps its type even with a challenge due, and shows neither the
			// difficulty options nor the challenge screen.
			OpenPreMatch("TrainingButton");
			Assert.Equal(MatchType.Training, match.MatchConfig.MatchType);
			Assert.Null(Host.Find("PreMatch/Options/Difficulty"));
			Assert.False(UIManager.I.IsModalOpen(UIMenuType.ChallengeScreen));
		}
	}
}
