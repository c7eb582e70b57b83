/*
 * Serialisable save model for one player: profile counters and teams, per-unit progress and
 * unlocked keys. Unit progress is stored as strings and parsed on each access. ProfileManager
 * holds the instance, and DataManager passes its unlock keys to UnlockManager on each profile
 * refresh.
 */
using System;
using System.Linq;
using RenraVio.Battle;
using SmartLocalization;
using UnityEngine;

namespace RenraVio
{
	[Serializable]
	public class GameState
	{
		[SerializeField]
		private string lastupdate;

		[SerializeField]
		public ProfileState profile;

		[SerializeField]
		public UnitState[] units;

		[SerializeField]
		public string[] unlocks = new string[0];

		//
		//  ============================================== MODEL DATA STRUCURES ============================================
		//

		[Serializable]
		public class ProfileState
		{
			/// <summary>
			/// Three slots by default. HasGeneratedTeam checks only whether the first slot is
			/// non-empty.
			/// </summary>
			[SerializeField]
			public string[] rndEnemyTeam = new string[3];

			[SerializeField]
			public string[] team = new string[3];

			[SerializeField]
			public int shards;

			[SerializeField]
			public int score;

			[SerializeField]
			public int challengedelay;

			[SerializeField]
			public int rndEnemyTeamDelta;

			[SerializeField]
			public int totalbattles;

			[SerializeField]
			public int totalwins;

			[SerializeField]
			public int winstreak;

			/// <summary>
			/// Defaults to 1 for a newly created profile.
			/// </summary>
			[SerializeField]
			public int challengelevel = 1;

			[SerializeField]
			public string needstutorial;

			public bool HasGeneratedTeam()
			{
				return !string.IsNullOrEmpty(rndEnemyTeam[0]);
			}

			public override string ToString()
			{
				string s = "Shards: " + shards;
				s += "\nTotalBattles: " + totalbattles + "\nTotalWins: " + totalwins + "\nWinStreak: " + winstreak + "\nChallengeLevel: " + challengelevel 
				+ "\nChallengeDelay: " + challengedelay + "\nNeeds Tutorial?: " + needstutorial;
				s += "\nEnemy team: " + rndEnemyTeam.ToJoinedString('[', ']');
				s += "\nYour Team: " + team.ToJoinedString('[', ']');

				return s;
			}

			/// <summary>
			/// Empties all three slots and zeroes the delta, so HasGeneratedTeam returns false
			/// afterwards.
			/// </summary>
			public void ResetEnemyTeam()
			{
				rndEnemyTeam = new string[3];
				rndEnemyTeamDelta = 0;
			}

			public void GenerateNewRandomEnemyTeam() {
				var generator = new RandomMatchGenerator();
				generator.GenerateTeam();
			}
		}

		[Serializable]
		public class UnitState
		{
			[SerializeField]
			public string key;

			[SerializeField]
			public string[] state; // exp|lvl|nBattle

			public UnitState()
			{
				// A new unit starts with experience 0, level 1 and 0 battles.
				state = new[] {"0", "1", "0"};
			}

			public override string ToString()
			{
				return key + ":" + state.ToJoinedString('[', ']');
			}

			public int Experience
			{
				get
				{
					// int.Parse throws if a saved cell is not an integer; Level and NBattles parse
					// the same way.
					return int.Parse(state[0]);
				}
				set
				{
					state[0] = value.ToString();
				}
			}

			public int Level
			{
				get
				{
					int level = int.Parse(state[1]);
					// The level is clamped on read but stored unclamped. A saved 0 reads as 1, and
					// a value above maxLevel reads as maxLevel.
					level = Mathf.Clamp(level, 1, ConfigManager.BattleConfig.maxLevel);
					return level;
				}
				set
				{
					state[1] = value.ToString();
				}
			}

			public int NBattles
			{
				get
				{
					return int.Parse(state[2]);
				}
				set
				{
					state[2] = value.ToString();
				}
			}
		}

		public string[] Keys
		{
			get { return unlocks; }
		}

		public override string ToString()
		{
			string read = "|||| GAME STATE ||||";
			read += "\nProfile State: " + profile;
			read += "\nUnlocked Keys: " + unlocks.ToJoinedString(' ', ' ');
			read += "\nUnit States: " + units.ToJoinedString(' ', ' ');
			return read;
		}

		public void UpdatePlayerTeam(TeamData playerTeam)
		{
			// Writes one server code per team unit, so profile.team must have at least as many
			// entries as the team has units.
			for (int i = 0; i < playerTeam.Units.Count(); i++)
			{
				profile.team[i] = playerTeam.GetUnitDataAtSlot(i).Item.GetServerCode();
			}
		}
	}
}
