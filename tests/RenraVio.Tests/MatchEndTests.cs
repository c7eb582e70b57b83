/*
 * Tests the end of a match and the formulas behind it: experience per battle, the level curve, the
 * score and the rewards saved to the profile. SetUnits writes the player's unit state directly and
 * then refreshes the profile, FightInstantly turns on instant battles before the fight, and TextAt
 * reads the animated end-screen texts. One test stops the server after the fight to reach the
 * retry dialog of the failed update.
 */
using System.Linq;
using RenraVio.Battle;
using RenraVio.Example;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RenraVio.Tests
{
	public class MatchEndTests
	{
		/// <summary>Sets the player's units to a level, some experience short of the next one.</summary>
		static void SetUnits(int level, int expShort)
		{
			foreach (GameState.UnitState unit in DataManager.I.GetGameState().units)
			{
				unit.Level = level;
				// Example: level 7 with expShort 10 sets Experience to LevelToExperience(8) − 10,
				// so a gain of 10 or more reaches level 8.
				unit.Experience = BattleFormulas.LevelToExperience(level + 1) - expShort;
			}
			DataManager.I.RefreshProfile();
		}

		static string TextAt(string path)
		{
			// Returns null while the object is missing, so RunUntil can poll before the screen has
			// built it.
			return Host.Find(path)?.GetComponent<Text>().text;
		}

		/// <summary>Plays the match at the config's instant speed and waits for the end of the
		/// match screen.</summary>
		static void FightInstantly(MatchType type)
		{
			ConfigManager.I.battleConfig.instantBattle = true;
			BattleGame.Fight(type);
		}

		[Fact]
		public void ChallengeWonGivesExperienceLevelsShardsScoreAndChallengeLevel()
		{
			TestGame.StartServer();
			string folder = BattleGame.EnterAsPlayer();
			SetUnits(7, 10);
			DataManager.I.matchManager.SetMatchType(MatchType.Challenge);
			// Computed before the fight from the unit in slot 0 and three level-1 Gredd; the first
			// unit's gain text is expected to show this value.
			int gained = BattleFormulas.ExpGainedPerBattle(true, DataManager.I.teamManager.PlayerTeam.GetUnitDataAtSlot(0), new TeamData { { "Gredd", 1 }, { "Gredd", 1 }, { "Gredd", 1 } });
			FightInstantly(MatchType.Challenge);
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.MatchEnd), 30, "the match end");
			Assert.True(DataManager.I.matchManager.LatestMatchResult.playerWon);

			TestGame.RunUntil(() => TextAt("Unit1/UnitTemplate(Clone)/xpGainText") == gained.ToString(), 10, "the experience gained");
			Assert.Equal("7", TextAt("Unit1/UnitTemplate(Clone)/levelText"));
			TestGame.RunUntil(() => TextAt("Unit1/UnitTemplate(Clone)/levelText") == "8", 10, "the level up");
			TestGame.RunUntil(() => Host.Find("recapPanel") != null, 10, "the recap");
			Assert.Equal("10", TextAt("recap/shardsGainPanel/shardsGainText"));
			TestGame.RunUntil(() => TextAt("recap/uiChallengeLevel/textUI") == "2", 5, "the challenge level");
			TestGame.RunUntil(() => TextAt("recap/uiScore/textUI") == "2650", 20, "the score");
			TestGame.Click("ContinueButton");
			Assert.True(TestGame.IsMenu(UIMenuType.MainMenu));

			GameState.ProfileState profile = DataManager.I.GetGameState().profile;
			// Order: shards, challenge level, wins, win streak, battles, challenge delay; the
			// challenge delay is back at 0 after the challenge.
			Assert.Equal(new[] { 10, 2, 1, 1, 1, 0 }, new[] { profile.shards, profile.challengelevel, profile.totalwins, profile.winstreak, profile.totalbattles, profile.challengedelay });
			Assert.All(DataManager.I.GetGameState().units, u => Assert.Equal(8, u.Level));
			// The first pre-match after the battle skips the status request, the next one asks again.
			TestGame.Click("MainMenu/ArenaButton");
			TestGame.Click("PreMatch/BackButton");
			TestGame.RunUntilMainMenu();
			GameState state = DataManager.I.GetGameState();
			TestGame.Click("MainMenu/ArenaButton");
			// The status request replaces the game state object, so a new reference shows that it
			// ran.
			TestGame.RunUntil(() => DataManager.I.GetGameState() != state, 10, "the status");

			// The next start logs in by key and gets the saved levels back.
			TestGame.Start(folder);
			TestGame.RunUntilMainMenuClosingFeedback();
			Assert.Equal(8, DataManager.I.unitManager.GetPlayerUnitData("Karak").Level);
			Assert.Equal(2, DataManager.I.GetGameState().profile.challengelevel);
		}

		[Fact]
		public void ExperienceRaisesLevelsOnItsCurve()
		{
			BattleGame.Load();
			// On the shipped curve level 2 starts at 100 experience, level 3 at 282 and level 4 at
			// 518; 1000000 gives level 10.
			Assert.Equal(new[] { 0, 518 }, new[] { 1, 4 }.Select(BattleFormulas.LevelToExperience));
			Assert.Equal(new[] { 1, 1, 2, 2, 3, 10 }, new[] { 0, 99, 100, 281, 282, 1000000 }.Select(BattleFormulas.ExperienceToLevel));

			UnitData unit = DataManager.I.unitManager.GenerateUnit("Karak", 1);
			// 300 lies between 282 and 518, so the unit ends at level 3.
			unit.AddExperience(300);
			Assert.Equal(3, unit.Level);
			unit = DataManager.I.unitManager.GenerateUnit("Karak", 1);

			// Wins give the base, losses half; a stronger enemy gives more, challenges half again.
			var even = new TeamData { { "Gredd", 1 }, { "Gredd", 1 }, { "Gredd", 1 } };
			var stronger = new TeamData { { "Gredd", 3 }, { "Gredd", 3 }, { "Gredd", 3 } };
			MatchManager match = DataManager.I.matchManager;
			match.SetMatchType(MatchType.Random);
			match.SetDifficulty(MatchDifficulty.Normal);
			Assert.Equal(50, BattleFormulas.ExpGainedPerBattle(true, unit, even));
			Assert.Equal(25, BattleFormulas.ExpGainedPerBattle(false, unit, even));
			Assert.InRange(BattleFormulas.ExpGainedPerBattle(true, unit, stronger), 51, 70);
			match.SetDifficulty(MatchDifficulty.Hard);
			Assert.Equal(60, BattleFormulas.ExpGainedPerBattle(true, unit, even));
			match.SetDifficulty(MatchDifficulty.Easy);
			Assert.Equal(40, BattleFormulas.ExpGainedPerBattle(true, unit, even));
			match.SetMatchType(MatchType.Challenge);
			// Easy was the last difficulty set, yet the challenge expects 75, which is 50 + 25.
			Assert.Equal(75, BattleFormulas.ExpGainedPerBattle(true, unit, even));
		}

		[Fact]
		public void ScoreCountsChallengeLevelWinsLossesAndLevels()
		{
			BattleGame.Load();
			GameState.ProfileState profile = DataManager.I.GetGameState().profile;
			profile.challengelevel = 2;
			profile.totalwins = 10;
			profile.totalbattles = 15;
			SetUnits(3, 1);
			// 2000 + 200 − 50 + 180 = 2330, for challenge level 2, 10 wins in 15 battles and three
			// units at level 3.
			Assert.Equal(2000 + 200 - 50 + 30 * 6, BattleFormulas.ComputeCurrentScore());

			profile.challengelevel = 0;
			profile.totalbattles = 200;
			// With no challenge level and 10 wins in 200 battles, the expected score is 0 rather
			// than a negative sum.
			Assert.Equal(0, BattleFormulas.ComputeCurrentScore());
		}

		[Fact]
		public void UpdateFailingAsksToRetryUntilThePlayerGoesOn()
		{
			TestGame.StartServer();
			BattleGame.EnterAsPlayer();
			FightInstantly(MatchType.Random);
			// The server is stopped once the fight has started, so the reward update that follows
			// fails.
			TestGame.StopServer();
			TestGame.RunUntil(() => UIManager.I.IsModalOpen(UIMenuType.UserConfirmation), 30, "the retry question");
			Assert.Equal(Localization.GetText("Error_NoOnlineRewards"), TextAt("UserConfirmation/messageText"));
			Assert.Null(Host.Find("recapPanel"));

			TestGame.Click("UserConfirmation/buttonAccept");
			Assert.True(UIManager.I.IsModalOpen(UIMenuType.Loading));
			TestGame.RunUntil(() => UIManager.I.IsModalOpen(UIMenuType.UserConfirmation), 10, "the retry question again");

			// Rejecting the retry goes on to the recap, and the battle is still counted in the
			// local profile.
			TestGame.Click("UserConfirmation/buttonReject");
			TestGame.RunUntil(() => Host.Find("recapPanel") != null, 10, "the recap");
			Assert.False(UIManager.I.IsAnyModalOpen());
			Assert.Equal(1, DataManager.I.GetGameState().profile.totalbattles);
		}
	}
}
