/*
 * Drives the battle's debug paths. The Battle scene started directly runs a test battle, either as
 * a batch of instant battles whose results go to the log, or as a live battle with a restart
 * button and a quit key. The F1 key adds experience and syncs the state only while the config's
 * debug switch is on. Log output is captured through Application.logMessageReceived, and the
 * handler is removed again before the assertions run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenraVio.Battle;
using RenraVio.Example;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace RenraVio.Tests
{
	public class DebugTests
	{
		/// <summary>A fresh start in the Battle scene, before any login, for a profile past the
		/// tutorial (a tutorial battle's units cannot fall).</summary>
		static BattleManager StartInBattleScene(bool instant)
		{
			Application.logToConsole = false;
			Host.Start(TestGame.NewDataFolder(), TestGame.ServerUrl, "Battle");
			Host.appConfig.disableTutorial = true;
			Host.battleConfig.instantBattle = instant;
			// Three instant battles, so the first test expects exactly three result lines.
			Host.battleConfig.instantBattlesNumber = 3;
			return BattleManager.I;
		}

		[Fact]
		public void TestBattleInTheBattleSceneRunsTheInstantBattlesAndPrintsTheirStatistics()
		{
			var logs = new List<string>();
			Action<string, string, LogType> log = (text, trace, type) => logs.Add(text);
			Application.logMessageReceived += log;
			try
			{
				BattleManager battle = StartInBattleScene(true);
				// The test waits for the average duration line and only then counts the per-battle
				// result lines.
				TestGame.RunUntil(() => logs.Any(l => l.StartsWith("Average battle duration: ")), 60, "the statistics");
				Assert.True(battle.IsTestBattle && battle.BattleEnded);
				Assert.Equal(3, logs.Count(l => l.StartsWith("Player team won in ") || l.StartsWith("Enemy team won in ")));
				Assert.Contains("Player Team: Karak, Koga, Zefyr", logs);
				Assert.Contains("Enemy Team: Gredd, Voidus, Kratus", logs);
				Assert.Contains(logs, l => l.StartsWith("Player wins: "));
			}
			finally
			{
				Application.logMessageReceived -= log;
			}
		}

		[Fact]
		public void DebugRestartStartsTheTestBattleAgainAndQQuitsIt()
		{
			BattleManager battle = StartInBattleScene(false);
			// Waits until an enemy has lost health, so that the reset done by Restart can be seen.
			TestGame.RunUntil(() => battle.IsPhase(BattleManager.BattlePhase.Play) && battle.EnemyBattleTeam.Units.Any(u => u.RemainingHealth < BattleFormulas.MaxHealth(u)), 60, "a hit");

			// The second button in the DebugActions panel is Restart; after it every enemy is back
			// at full health and play goes on.
			EventSystem.Click(Host.Find("DebugActions/Button(Clone)#1"));
			Assert.Equal("Restart", Host.Find("DebugActions/Button(Clone)#1/Text").GetComponent<UnityEngine.UI.Text>().text);
			Assert.All(battle.EnemyBattleTeam.Units, u => Assert.Equal(BattleFormulas.MaxHealth(u), u.RemainingHealth));
			Assert.True(battle.IsPhase(BattleManager.BattlePhase.Play));

			// Q ends the battle as a loss and marks the latest match result as quit.
			Host.Execute("key Q");
			Assert.True(battle.BattleEnded);
			Assert.False(battle.PlayerWon);
			Assert.True(DataManager.I.matchManager.LatestMatchResult.quitBattle);
		}

		[Fact]
		public void F1AddsExperienceToEveryUnitAndSendsTheStateOnlyWithTheDebugSwitch()
		{
			TestGame.StartServer();
			TestGame.EnterAsGuest();
			GameState state = DataManager.I.GetGameState();
			int battles = state.profile.totalbattles;
			Host.Execute("key F1");
			// With debugAddExp off, F1 leaves every unit at zero experience.
			Assert.All(DataManager.I.GetGameState().units, u => Assert.Equal(0, u.Experience));

			ConfigManager.I.appConfig.debugAddExp = true;
			// verboseLogin makes the requests show in the log, where the handler keeps the lines
			// ending in gameupdate or gamestatus.
			ConfigManager.I.appConfig.verboseLogin = true;
			var requests = new List<string>();
			Action<string, string, LogType> log = (text, trace, type) => { if (text.EndsWith(" gameupdate") || text.EndsWith(" gamestatus")) requests.Add(text); };
			Application.logMessageReceived += log;
			Host.Execute("key F1");
			// Four lines: a request line and a success line for each of the two calls.
			TestGame.RunUntil(() => requests.Count == 4, 10, "the update and the status");
			Application.logMessageReceived -= log;
			// The status is asked for once the update has finished, and brings the new state back.
			Assert.Equal(new[] { "Profile: gameupdate", "Success gameupdate", "Profile: gamestatus", "Success gamestatus" }, requests);
			state = DataManager.I.GetGameState();
			Assert.All(state.units, u => Assert.Equal((5000, 10), (u.Experience, u.Level)));
			Assert.Equal(battles + 1, state.profile.totalbattles);
		}
	}
}
