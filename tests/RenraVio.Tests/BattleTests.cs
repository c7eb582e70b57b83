/*
 * Tests battles end to end. BattleGame enters the game as a guest past the tutorial, or only loads
 * the data, and starts a match the way the menus do. It taps unit powers through their avatar
 * buttons, knocks units down and records every hit through each unit's onReceiveDamage event. The
 * tests drive frames with PlayerLoop or RunUntil, then check phases, pending actions, team state,
 * the stored match result and the panels shown. Config values such as fixedDamage or the AI
 * chances are set before Fight is called.
 */
using System.Collections.Generic;
using System.Linq;
using RenraVio.Battle;
using RenraVio.Battle.UI;
using RenraVio.Example;
using RenraVio.UI;
using UnityEngine;
using Xunit;

namespace RenraVio.Tests
{
	/// <summary>Starts battles as the game does: the arena button sets the match type, the pre-match
	/// screen generates the match, the fight button shows BattleScreen.</summary>
	public static class BattleGame
	{
		/// <summary>A guest past the tutorial, at the main menu.</summary>
		public static string EnterAsPlayer(string dataFolder = null)
		{
			// The data folder used is returned, so a later start can reuse the same saved data.
			dataFolder = TestGame.EnterAsGuest(dataFolder);
			DataManager.I.GetGameState().profile.needstutorial = "N";
			return dataFolder;
		}

		/// <summary>A fresh start on the data folder with the game's data loaded, no server.</summary>
		public static void Load()
		{
			TestGame.Start();
			// GameManager.I is checked for null first, because it may not exist yet right after
			// Start.
			TestGame.RunUntil(() => GameManager.I != null && GameManager.I.Loaded, 30, "the game data");
			DataManager.I.GetGameState().profile.needstutorial = "N";
		}

		public static void Fight(MatchType type)
		{
			MatchManager match = DataManager.I.matchManager;
			match.SetMatchType(type, type != MatchType.Training);
			// The match is generated before the battle screen is shown; the wait then ends only in
			// the Play phase, so callers can act on BattleManager.I at once.
			match.GenerateCurrentMatch();
			UIManager.I.ShowMenu(UIMenuType.BattleScreen);
			TestGame.RunUntil(() => BattleManager.I != null && BattleManager.I.IsPhase(BattleManager.BattlePhase.Play), 30, "the battle");
		}

		/// <summary>Taps the avatar of a player unit, as its power button.</summary>
		public static void TapPower(BattleUnit unit)
		{
			// First throws when the unit has no avatar in the player panel, for example an enemy
			// unit.
			var avatar = BattleManagerView.I.uiBattlePanel.unitBattleAvatars.First(a => a.BattleUnit == unit);
			TestGame.Click(Host.PathOf(avatar.GetComponentInChildren<UIUnitBattleAvatarButton>().gameObject));
		}

		/// <summary>Knocks a unit down with one blow that no defence survives.</summary>
		public static void Down(BattleUnit unit)
		{
			// With no attacker and a HyperBeastAttack action type, a hit from this blow is
			// recorded as a hyper beast hit by RecordHits.
			unit.ReceiveDamage(null, 100000, BattleActionType.HyperBeastAttack, ElementalAttackType.None, false);
		}

		/// <summary>Every hit a unit of the battle takes: the defender and the kind of action.</summary>
		public static List<(BattleUnit defender, BattleActionType action, int damage)> RecordHits()
		{
			// Handlers are added only to units present now, in both teams, and stay attached. The
			// list fills as later frames run, keeping only the defender, the action and the
			// damage.
			var hits = new List<(BattleUnit, BattleActionType, int)>();
			foreach (BattleTeam team in new[] { BattleManager.I.PlayerBattleTeam, BattleManager.I.EnemyBattleTeam })
				foreach (BattleUnit unit in team.Units)
					unit.onReceiveDamage += (attacker, defender, damage, element, action) => hits.Add((defender, action, damage));
			return hits;
		}
	}

	public class BattleTests
	{
		[Fact]
		public void RandomBattleIsFoughtToItsEnd()
		{
			TestGame.StartServer();
			BattleGame.EnterAsPlayer();
			// A player who has unlocked the hyper beast.
			GameState state = DataManager.I.GetGameState();
			// The unlock is added to the live state, and RefreshProfile runs before Fight so the
			// battle starts with it.
			state.unlocks = state.unlocks.Append("c_HB").ToArray();
			DataManager.I.RefreshProfile();
			BattleGame.Fight(MatchType.Random);
			BattleManager battle = BattleManager.I;
			BattleTeam player = battle.PlayerBattleTeam, enemy = battle.EnemyBattleTeam;
			var hits = BattleGame.RecordHits();

			// A swipe to the right turns the team clockwise: the unit of slot 0 takes the centre.
			BattleUnit first = player.GetUnitAtSlot(0);
			Host.Execute("drag SwipeArea right");
			// The wait ends when the rotation is no longer pending. After one clockwise turn the
			// unit from slot 0 is in the centre, which the view shows as slot index 1.
			TestGame.RunUntil(() => !battle.IsTeamActionPending(player, BattleActionType.RotateClockwise), 10, "the rotation");
			Assert.True(first.IsInCenterSlot);
			Assert.Equal(1, BattleManagerView.I.GetUnitView(first).Slot.slotIndex);

			// The hyper beast shows once unlocked, and hits every enemy.
			PlayerLoop.Run(2);
			TestGame.Click("HyperBeastButton");
			TestGame.RunUntil(() => hits.Any(h => h.action == BattleActionType.HyperBeastAttack), 15, "the hyper beast");
			// Exactly three hyper beast hits land on the enemy team, and the button is gone after
			// use.
			Assert.Equal(3, hits.Count(h => h.action == BattleActionType.HyperBeastAttack && h.defender.BattleTeam == enemy));
			Assert.Null(Host.Find("HyperBeastButton"));

			// Powers are tapped as they come, until one team is down.
			bool playerDown = false, enemyDown = false;
			var damageSizes = new List<int>();
			// The handler saves which team is down at the moment the battle ends, for the checks
			// after the loop.
			battle.onBattleEnd += () => (playerDown, enemyDown) = (player.AllUnitsDead(), enemy.AllUnitsDead());
			TestGame.RunUntil(() =>
			{
				// The same damage text can be present over several polls, so its size may be added
				// more than once.
				GameObject damage = Host.Find("TextDamagePrefab_Copy/baseDamage");
				if (damage != null) damageSizes.Add(damage.GetComponent<UnityEngine.UI.Text>().fontSize);
				// Units whose power is already pending are skipped, so no power is tapped twice.
				BattleUnit ready = player.Units.FirstOrDefault(u => u.CanPerformAnElementalAttack() && !battle.IsUnitActionPending(u, BattleActionType.ElementalAttack));
				if (ready != null) BattleGame.TapPower(ready);
				// RunUntil calls this lambda on every poll, so the taps and the size samples
				// happen while it waits.
				return battle.BattleEnded;
			}, 300, "the end of the battle");
			// A hit's size follows its damage against the median: an ordinary one is not the largest.
			Assert.Contains(damageSizes, size => size < 90);
			// Both kinds of hit are required: the player's powers on enemies and physical attacks
			// on the player.
			Assert.Contains(hits, h => h.action == BattleActionType.ElementalAttack && h.defender.BattleTeam == enemy);
			Assert.Contains(hits, h => h.action == BattleActionType.PhysicalAttack && h.defender.BattleTeam == player);
			Assert.True(playerDown || enemyDown);
			// PlayerWon must be exactly the case in which the player team is not all down, and the
			// stored match result must agree.
			Assert.Equal(!playerDown, battle.PlayerWon);
			Assert.Equal(battle.PlayerWon, DataManager.I.matchManager.LatestMatchResult.playerWon);

			TestGame.RunUntil(() => Host.Find("EndPanel") != null, 5, "the result");
			Assert.NotNull(Host.Find(battle.PlayerWon ? "EndPanel/winGO/Text" : "EndPanel/loseGO/Text"));
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.MatchEnd), 30, "the match end");
			// After the match end screen, the active scene is the menu scene again.
			Assert.Equal("Menu", PlayerLoop.activeScene);
		}

		[Fact]
		public void PauseFreezesTheBattleResumeGoesOnAndQuitAsksFirst()
		{
			TestGame.StartServer();
			BattleGame.EnterAsPlayer();
			BattleGame.Fight(MatchType.Random);
			BattleManager battle = BattleManager.I;
			// Joins health, attack ticks and elemental power of every unit, so an equal string
			// means no unit changed.
			string Snapshot() => string.Join(",", battle.PlayerBattleTeam.Units.Concat(battle.EnemyBattleTeam.Units)
				.Select(u => u.RemainingHealth + "/" + u.CurrentAttackTicks + "/" + u.CurrentElementalPower));

			TestGame.Click("PauseButton");
			Assert.True(UIManager.I.IsModalOpen(UIMenuType.PauseScreen));
			string paused = Snapshot();
			PlayerLoop.Run(3);
			// While paused, the time scale is held at 0 and three Run calls change nothing.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(paused, Snapshot());

			TestGame.Click("PauseScreen/ResumeButton");
			PlayerLoop.Run(2);
			Assert.False(battle.IsPaused);
			Assert.False(UIManager.I.IsAnyModalOpen());
			// After resume, the same frames change the snapshot again.
			Assert.NotEqual(paused, Snapshot());

			// Quitting asks first; saying no leaves the battle paused.
			TestGame.Click("PauseButton");
			TestGame.Click("PauseScreen/QuitButton");
			Assert.True(UIManager.I.IsModalOpen(UIMenuType.UserConfirmation));
			TestGame.Click("UserConfirmation/buttonReject");
			// Rejecting keeps both the pause and the pause screen; the battle goes on.
			Assert.True(battle.IsPaused);
			Assert.True(UIManager.I.IsModalOpen(UIMenuType.PauseScreen));
			Assert.False(battle.BattleEnded);

			TestGame.Click("PauseScreen/QuitButton");
			TestGame.Click("UserConfirmation/buttonAccept");
			// Accepting ends the battle at once, with no frames run, as a loss marked quitBattle.
			Assert.True(battle.BattleEnded);
			Assert.False(battle.PlayerWon);
			Assert.True(DataManager.I.matchManager.LatestMatchResult.quitBattle);
			Assert.NotNull(Host.Find("EndPanel/loseGO/Text"));
			Assert.False(UIManager.I.IsAnyModalOpen());
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.MatchEnd), 30, "the match end");
		}

		[Fact]
		public void TrainingDummiesNeverDieAndQuittingSkipsTheResults()
		{
			TestGame.StartServer();
			BattleGame.EnterAsPlayer();
			BattleGame.Fight(MatchType.Training);
			BattleManager battle = BattleManager.I;
			var hits = BattleGame.RecordHits();

			TestGame.RunUntil(() => battle.PlayerBattleTeam.Units.Any(u => u.CanPerformAnElementalAttack()), 30, "a power");
			// The test waits until any unit can use a power, then taps the first such unit.
			BattleGame.TapPower(battle.PlayerBattleTeam.Units.First(u => u.CanPerformAnElementalAttack()));
			PlayerLoop.Run(20);
			Assert.Contains(hits, h => h.action == BattleActionType.ElementalAttack);
			// The dummies never hit the player team, and every enemy's RemainingHealth stays at 1
			// however it was hit.
			Assert.DoesNotContain(hits, h => h.defender.BattleTeam == battle.PlayerBattleTeam);
			Assert.All(battle.EnemyBattleTeam.Units, u => Assert.Equal(1f, u.RemainingHealth));
			Assert.False(battle.BattleEnded);

			// A training match quits at once and goes back to the main menu without results.
			TestGame.Click("PauseButton");
			TestGame.Click("PauseScreen/QuitButton");
			// A training quit asks for no confirmation.
			Assert.False(UIManager.I.IsModalOpen(UIMenuType.UserConfirmation));
			bool results = false;
			// results is OR-ed on every poll, so a match end screen seen on any poll is remembered
			// even though the wait stops at the main menu.
			TestGame.RunUntil(() => (results |= TestGame.IsMenu(UIMenuType.MatchEnd)) || TestGame.IsMenu(UIMenuType.MainMenu), 30, "the main menu");
			Assert.False(results);
			Assert.Equal(MatchType.Training, DataManager.I.matchManager.LatestMatchResult.matchType);
		}

		[Fact]
		public void ElementStrengthRaisesAndWeaknessLowersDamage()
		{
			// Data only, with no server.
			BattleGame.Load();
			Assert.True(ElementsHelper.IsElementStrongAgainst(Element.Fire, Element.Wind));
			Assert.True(ElementsHelper.IsElementStrongAgainst(Element.Ice, Element.Fire));
			// A modifier of 1 for this pair, which is neither strong nor weak.
			Assert.Equal(1f, ElementsHelper.GetElementModifierAgainst(Element.Dark, Element.Fire));

			// Karak (Fire) and Voidus (Dark) defend alike, so only the element tells them apart.
			UnitManager units = DataManager.I.unitManager;
			UnitData koga = units.GenerateUnit("Koga", 1), zefyr = units.GenerateUnit("Zefyr", 1);
			UnitData karak = units.GenerateUnit("Karak", 1), voidus = units.GenerateUnit("Voidus", 1);
			float Physical(UnitData from, UnitData to) => BattleFormulas.PhysicalAttackDamageFromTo(from, to, false);
			float Elemental(UnitData from, UnitData to) => BattleFormulas.ElementalAttackDamageFromTo(ElementalAttackType.Normal, false, from, to, false);
			// Dividing the damage on Karak by the damage on Voidus cancels out attack and defence,
			// leaving the element modifier: 1.25 for Koga, 0.75 for Zefyr. Precision 2 compares to
			// two decimal places.
			Assert.Equal(1.25f, Physical(koga, karak) / Physical(koga, voidus), 2);
			Assert.Equal(1.25f, Elemental(koga, karak) / Elemental(koga, voidus), 2);
			Assert.Equal(0.75f, Physical(zefyr, karak) / Physical(zefyr, voidus), 2);
			Assert.Equal(0.75f, Elemental(zefyr, karak) / Elemental(zefyr, voidus), 2);
			// The same pair gives more damage with a strong elemental attack than with a normal
			// one.
			Assert.True(BattleFormulas.ElementalAttackDamageFromTo(ElementalAttackType.Strong, false, koga, voidus, false) > Elemental(koga, voidus));
		}

		[Fact]
		public void RotationsTurnTheSlotsRoundAndResetUndoesThem()
		{
			BattleGame.Load();
			var team = new TeamData { { "Karak", 1 }, { "Koga", 1 }, { "Zefyr", 1 } };
			string Order() => string.Join(",", Enumerable.Range(0, 3).Select(i => team.GetUnitDataAtSlot(i).ItemKey));

			// Clockwise moves each unit up one slot, and the last wraps to 0: Karak,Koga,Zefyr
			// becomes Zefyr,Karak,Koga.
			team.RotateClockwise();
			Assert.Equal("Zefyr,Karak,Koga", Order());
			// Two counterclockwise turns from Zefyr,Karak,Koga give Karak,Koga,Zefyr, then
			// Koga,Zefyr,Karak.
			team.RotateCounterClockwise();
			team.RotateCounterClockwise();
			Assert.Equal("Koga,Zefyr,Karak", Order());
			// Reset returns to the order the team was built with, whatever turns were made.
			team.ResetToInitialRotation();
			Assert.Equal("Karak,Koga,Zefyr", Order());
		}

		[Fact]
		public void FocusFillsOnTheTicksAndTurnsTheNextPowerIntoADoubleHit()
		{
			TestGame.StartServer();
			BattleGame.EnterAsPlayer();
			// Set before Fight, so each hit's damage can be compared with the formula's result.
			ConfigManager.I.battleConfig.fixedDamage = true;
			BattleGame.Fight(MatchType.Training);
			BattleTeam team = BattleManager.I.PlayerBattleTeam;
			var hits = BattleGame.RecordHits();

			int focus = team.CurrentFocusPower;
			PlayerLoop.Run(1);
			// One PlayerLoop.Run(1) raises focus by 400 to 600, which is not yet enough for a
			// focus attack.
			Assert.InRange(team.CurrentFocusPower, focus + 400, focus + 600);
			Assert.False(team.CanPerformFocusAttack());

			team.ForceFullFocusPower();
			Assert.Equal(team.MaximumFocusPower, team.CurrentFocusPower);
			BattleUnit unit = team.GetUnitAtSlot(1);
			BattleUnit dummy = BattleManager.I.GetAliveFrontOpponentUnit(team, unit);
			unit.ForceElementalPowerForStrongAttack();
			// single is a strong hit on the front dummy, worked out before the tap spends the
			// power.
			int single = BattleFormulas.ElementalAttackDamageFromTo(ElementalAttackType.Strong, false, unit, dummy);
			BattleGame.TapPower(unit);
			bool shown = false;
			// shown is OR-ed, so the focus UI counts even if it was active only on an earlier
			// poll.
			TestGame.RunUntil(() => (shown |= BattleManagerView.I.uiFocusAttack.gameObject.activeSelf) && hits.Any(h => h.action == BattleActionType.ElementalAttack), 10, "the focus attack");
			Assert.True(team.CurrentFocusPower < team.MaximumFocusPower / 2);
			// The focus hit doubles one strong hit within one point of rounding: a single of 120
			// must land between 239 and 241.
			Assert.InRange(hits.First(h => h.action == BattleActionType.ElementalAttack).damage, 2 * single - 1, 2 * single + 1);
		}

		[Fact]
		public void AIUsesItsRolledPowerOnItsTickOnly()
		{
			TestGame.StartServer();
			BattleGame.EnterAsPlayer();
			BattleConfig config = ConfigManager.I.battleConfig;
			// Strong chance 1 and rotate chance 0 make the expected roll fixed, so the test can
			// check strong powers and no rotation.
			config.aiStrongPowerChance = 1;
			config.aiRotateBeforePowerChance = 0;
			BattleGame.Fight(MatchType.Random);
			BattleManager battle = BattleManager.I;
			// The battle is paused, and the AI is then ticked by hand.
			battle.PauseBattle();
			BattleTeam enemy = battle.EnemyBattleTeam;

			// One unit holds a strong power, one only a normal one; the AI rolled strong for both.
			BattleUnit strong = enemy.GetUnitAtSlot(0), normal = enemy.GetUnitAtSlot(2);
			strong.ForceElementalPowerForStrongAttack();
			normal.ForceElementalPowerForStrongAttack();
			normal.RemovePowerFor(ElementalAttackType.Normal);
			Assert.True(normal.CanPerformAnElementalAttack());
			// After Reset, aiElementalPowerEveryTicks minus one ticks queue nothing. If it were 5,
			// four ticks pass quietly and the fifth queues the power.
			enemy.AITeam.Reset();
			for (int tick = 1; tick < config.aiElementalPowerEveryTicks; tick++)
				enemy.AITeam.Tick();
			Assert.False(battle.IsUnitActionPending(strong, BattleActionType.ElementalAttack));

			enemy.AITeam.Tick();
			Assert.True(battle.IsUnitActionPending(strong, BattleActionType.ElementalAttack));
			// The unit with only a normal power is not queued, since the roll was strong.
			Assert.False(battle.IsUnitActionPending(normal, BattleActionType.ElementalAttack));
			Assert.False(battle.IsTeamActionPending(enemy, BattleActionType.RotateClockwise) || battle.IsTeamActionPending(enemy, BattleActionType.RotateCounterClockwise));
		}

		[Fact]
		public void QueuedActionsStillRunWhenUnitsLeaveTheQueueWhileItIsScanned()
		{
			TestGame.StartServer();
			BattleGame.EnterAsPlayer();
			BattleGame.Fight(MatchType.Random);
			BattleManager battle = BattleManager.I;
			BattleUnit[] units = battle.PlayerBattleTeam.Units.ToArray();
			var hits = BattleGame.RecordHits();

			// Three attacks queued; the scan starts the oldest and waits a frame, in which the
			// two other attackers fall and their entries leave the queue.
			foreach (BattleUnit unit in units)
				Assert.True(unit.TryRequestAction(BattleActionType.PhysicalAttack));
			// One frame lets the scan start the oldest request, units[0].
			PlayerLoop.Frame();
			Assert.True(units[0].IsActing);
			// The two other attackers fall while units[0] is still acting, so their entries leave
			// the queue during the scan.
			units.Skip(1).ToList().ForEach(BattleGame.Down);

			// The enemies' later attacks are still performed.
			TestGame.RunUntil(() => hits.Any(h => h.action == BattleActionType.PhysicalAttack && h.defender == units[0]), 15, "an enemy attack");
		}

		[Fact]
		public void BattleEndsWhenATeamIsDownAndTheOtherWins()
		{
			TestGame.StartServer();
			BattleGame.EnterAsPlayer();
			BattleGame.Fight(MatchType.Random);
			BattleManager battle = BattleManager.I;

			// With two enemies down and time passing, one standing enemy keeps the battle going.
			battle.EnemyBattleTeam.Units.Take(2).ToList().ForEach(BattleGame.Down);
			PlayerLoop.Run(1.5f);
			Assert.False(battle.BattleEnded);
			// A blow dealt before its target fell lands after the fall.
			BattleGame.Down(battle.EnemyBattleTeam.Units.First());

			battle.PlayerBattleTeam.Units.ToList().ForEach(BattleGame.Down);
			PlayerLoop.Run(0.1f);
			// Downing every player unit ends the battle within a short Run, as a loss that was not
			// a quit.
			Assert.True(battle.BattleEnded);
			Assert.False(battle.PlayerWon);
			MatchResult result = DataManager.I.matchManager.LatestMatchResult;
			Assert.False(result.playerWon);
			Assert.False(result.quitBattle);
			Assert.Equal(MatchType.Random, result.matchType);
			TestGame.RunUntil(() => Host.Find("EndPanel/loseGO/Text") != null, 5, "the defeat");
		}
	}
}
