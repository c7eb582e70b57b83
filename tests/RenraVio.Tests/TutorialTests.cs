using System.Linq;
using RenraVio.Battle;
using RenraVio.Example;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace RenraVio.Tests
{
	/// <summary>Job 16: the tutorial, for a new guest and from the start-tutorial button, and the
	/// triggers that end its steps.</summary>
	public class TutorialTests
	{
		/// <summary>
		/// The second pre-match team slot; clicking it opens team management, and later it is
		/// clicked again to swap in the chosen unit.
		/// </summary>
		const string TeamSlot2 = "PreMatch/PlayerTeam/Slot2/Unit(Clone)/CardSlot/Card(Clone)";
		const string KarakPortrait = "BattlePanel/Actions/Avatar(Clone)#1/PowerButton";

		/// <summary>The text the tutorial panel shows, or null when it is hidden.</summary>
		static string Prompt()
		{
			// A missing text object counts as a hidden panel, so tests can assert null after a
			// step ends.
			GameObject text = Host.Find("TutorialPanel/TextBox/Text");
			return text == null ? null : text.GetComponent<Text>().text;
		}

		/// <summary>Waits for the step's prompt, then does what it asks.</summary>
		static void Follow(string key, string path = null, float seconds = 30)
		{
			// The prompt is compared with the localized text, so Follow waits for this exact step
			// and not just any visible prompt; with no path it only waits.
			string prompt = Localization.GetText(key, false);
			TestGame.RunUntil(() => Prompt() == prompt, seconds, "the prompt " + key);
			if (path != null) TestGame.Click(path);
		}

		static string[] Team()
		{
			// Keys come in slot order, so the asserts check positions as well as members.
			return DataManager.I.teamManager.PlayerTeam.Units.Select(u => u.ItemKey).ToArray();
		}

		[Fact]
		public void NewGuestFollowsEveryPromptToTheEndAndARestartDoesNotStartItAgain()
		{
			TestGame.StartServer();
			// inTutorial leaves the tutorial running, so its welcome step is the next prompt.
			string folder = TestGame.EnterAsGuest(inTutorial: true);
			Follow("tutorial_welcome", "MainMenu/ArenaButton");
			Follow("tutorial_team", TeamSlot2);
			Assert.Equal(new[] { "Karak", "Dummy", "Zefyr" }, Team());
			Follow("tutorial_unitlist", "ManageTeam/UnitScroll/UnitList/Unit(Clone)#2/CardSlot/Card(Clone)");
			Follow("tutorial_use", "ContextualMenu/UseButton");
			Follow("tutorial_swap", TeamSlot2);
			Follow("tutorial_close", "ManageTeam/CloseButton");
			Follow("tutorial_play", "PreMatch/Buttons/FightButton");
			// The unit list, use and swap steps put Koga into the middle slot where Dummy was.
			Assert.Equal(new[] { "Karak", "Koga", "Zefyr" }, Team());
			Assert.Equal(MatchType.Tutorial, DataManager.I.matchManager.MatchConfig.MatchType);

			Follow("tutorial_battle_start");
			Assert.Equal(new[] { "Gredd", "Voidus", "Kratus" }, BattleManager.I.EnemyBattleTeam.Units.Select(u => u.Key));
			Follow("tutorial_normal_power", KarakPortrait);
			Follow("tutorial_strong_power", KarakPortrait);
			Follow("tutorial_rotation", "BattlePanel/Actions/RotateClockwise");
			Follow("tutorial_rotation_swipe");
			// A swipe counts once the rotation asked for before it is done.
			TestGame.RunUntil(() => !BattleManager.I.IsTeamActionPending(BattleManager.I.PlayerBattleTeam, BattleActionType.RotateClockwise), 10, "the rotation");
			// A 300-pixel horizontal drag across the swipe area.
			EventSystem.Drag(Host.Find("BattlePanel/SwipeArea"), new Vector2(500, 500), new Vector2(800, 500));
			Follow("tutorial_focus1", "TutorialPanel", 60);
			Follow("tutorial_focus2", KarakPortrait);
			// This step only shows after the battle has run for a while, hence the 120-second
			// wait.
			Follow("tutorial_hyperbeast", null, 120);
			// No unit could die before the hyper beast.
			Assert.All(BattleManager.I.EnemyBattleTeam.Units.Concat(BattleManager.I.PlayerBattleTeam.Units), u => Assert.True(u.IsAlive));
			TestGame.Click("BattlePanel/Actions/HyperBeastButton");
			Follow("tutorial_end1", "TutorialPanel", 60);
			Assert.True(BattleManager.I.EnemyBattleTeam.AllUnitsDead());
			Follow("tutorial_end2");
			TestGame.RunUntil(() => Host.Find("MatchEnd/recapPanel/ContinueButton") != null, 60, "the match end");
			// The tutorial flag is already cleared by the time the match-end screen appears.
			Assert.False(DataManager.I.profileManager.IsTutorial);
			Assert.Null(Prompt());

			// The server recorded the end: the next start logs in straight to the main menu.
			TestGame.Start(folder);
			TestGame.RunUntilMainMenuClosingFeedback();
			// Three frames give a tutorial step the chance to reappear before the prompt is
			// checked.
			PlayerLoop.Run(3);
			Assert.Null(Prompt());
			Assert.False(DataManager.I.profileManager.IsTutorial);
		}

		[Fact]
		public void StartTutorialButtonRestartsItFromTrainingAfterAConfirmation()
		{
			TestGame.StartServer();
			TestGame.EnterAsGuest();
			TestGame.Click("MainMenu/TrainingButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.PreMatch) && !UIManager.I.IsAnyModalOpen(), 30, "the pre-match");

			TestGame.Click("PreMatch/Options/StartTutorialButton");
			// Rejecting must leave the training match and the tutorial flag as they were.
			TestGame.Click("UserConfirmation/buttonReject");
			PlayerLoop.Run(2);
			Assert.False(DataManager.I.profileManager.IsTutorial);
			Assert.Equal(MatchType.Training, DataManager.I.matchManager.MatchConfig.MatchType);
			Assert.Null(Prompt());

			TestGame.Click("PreMatch/Options/StartTutorialButton");
			TestGame.Click("UserConfirmation/buttonAccept");
			// After acceptance the tutorial resumes at the team step, since the game is already in
			// the pre-match.
			Follow("tutorial_team", TeamSlot2);
			Assert.True(DataManager.I.profileManager.IsTutorial);
			Assert.Equal(MatchType.Tutorial, DataManager.I.matchManager.MatchConfig.MatchType);
			Assert.Equal(new[] { "Karak", "Dummy", "Zefyr" }, Team());
			Follow("tutorial_unitlist");
		}

		[Fact]
		public void CustomStepWaitsForItsButtonAndClickAnywhereStepForAnyClick()
		{
			TestGame.StartServer();
			TestGame.EnterAsGuest(inTutorial: true);
			// The welcome step waits for its own button, so clicking the panel must not end it;
			// three frames later its prompt is still shown.
			Follow("tutorial_welcome", "TutorialPanel");
			PlayerLoop.Run(3);
			Assert.Equal(Localization.GetText("tutorial_welcome", false), Prompt());
			// The team step's shown area is switched off: the screen is not dimmed around it.
			Step(UIMenuType.PreMatch, "Team").shownArea.gameObject.SetActive(false);
			TestGame.Click("MainMenu/ArenaButton");

			Follow("tutorial_team");
			// The left dimming panel is fully transparent.
			Assert.Equal(0f, Host.Find("TutorialPanel/DimLeft").GetComponent<Image>().color.a);
			PlayerLoop.Run(5);
			Assert.Equal(Localization.GetText("tutorial_team", false), Prompt());
			// The team step ends on any click, which also closes the tutorial's modal.
			TestGame.Click("TutorialPanel");
			Assert.Null(Prompt());
			Assert.False(UIManager.I.IsAnyModalOpen());

			// A step with no shown area shows and ends as the others do.
			Step(UIMenuType.ManageTeam, "UnitList").shownArea = null;
			TestGame.Click(TeamSlot2);
			Follow("tutorial_unitlist", "ManageTeam/UnitScroll/UnitList/Unit(Clone)#2/CardSlot/Card(Clone)");
			Follow("tutorial_use");
		}

		static TutorialInstance Step(UIMenuType menu, string name)
		{
			// Passing true includes inactive children, so steps that are not showing yet can still
			// be found by name.
			return UIManager.I.Menus.First(m => m.Type == menu).GetComponentsInChildren<TutorialInstance>(true).First(t => t.name == name);
		}

		[Fact]
		public void AutoStartedTutorialBattleHoldsTheFightWhileItsTimedStepShows()
		{
			TestGame.StartServer();
			TestGame.Start();
			// This flag takes the game straight into the tutorial battle with no splash or menu
			// clicks.
			Host.appConfig.autoStartBattleTutorial = true;
			Follow("tutorial_battle_start", null, 60);
			Assert.Equal(MatchType.Tutorial, DataManager.I.matchManager.MatchConfig.MatchType);
			BattleUnit karak = BattleManager.I.PlayerBattleTeam.GetUnitAtSlot(0);
			int ticks = karak.CurrentAttackTicks;
			PlayerLoop.Run(1.5f);
			// The attack counter stays the same for 1.5 seconds while the prompt shows, so the
			// fight is held.
			Assert.Equal(ticks, karak.CurrentAttackTicks);
			// The timed step ends by itself within three seconds, and after that the counter moves
			// again.
			TestGame.RunUntil(() => Prompt() == null, 3, "the step's end");
			PlayerLoop.Run(1);
			Assert.NotEqual(ticks, karak.CurrentAttackTicks);
		}
	}
}
