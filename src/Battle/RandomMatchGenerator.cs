using System;
using System.Collections.Generic;
using System.Linq;

namespace RenraVio.Battle
{
	/// <summary>
	/// Builds a random enemy team whose summed level is the player's sum plus a drawn delta. The
	/// keys and the delta are saved on the profile, so the same opponent is offered again until a
	/// new one is drawn.
	/// </summary>
	public class RandomMatchGenerator : IMatchGenerator
	{
		public TeamData EnemyTeam { get { return enemyTeam; } }

		private TeamData enemyTeam;
		/// <summary>
		/// Static, so the levels last applied outlive generator instances. They are compared with
		/// the player's sum to decide whether enemy levels must be drawn again.
		/// </summary>
		private static int[] unitsLastLevel = new int[3];

		public void GenerateTeam()
		{
			GameState gameState = DataManager.I.GetGameState();
			string[] enemyTeamKeys = new string[3];
			int levelDelta = 0;

			// A new team is drawn only when the profile holds none or forced opponents are
			// configured; otherwise the saved keys and delta are reused.
			if( !gameState.profile.HasGeneratedTeam() || ConfigManager.I.battleConfig.useForcedOpponents )
			{
				levelDelta = GenerateLevelDifference();

				if(ConfigManager.I.battleConfig.useForcedOpponents)
				{
					for( int i = 0; i < 3; i++ )
					{
						enemyTeamKeys[i] = ConfigManager.I.battleConfig.forcedOpponentKeys[i];
					}
				}
				else
				{
					 List<UnitData> unitDatas = DataManager.I.unitManager.UnitDatas;
					if(DataManager.I.teamManager.PlayerTeam.AvgTeamLevel < 5)
					{
						// Lord units are left out while the player's average team level is below
						// 5.
						unitDatas.RemoveAll(x => x.ViewData.lord);
					}
					for(int i=0; i<3; i++)
					{
						// Keys already picked are excluded, so the three enemy units are distinct.
						UnitData unitData = unitDatas.Where(u => enemyTeamKeys.All(k => k != u.Item.GetServerCode())).ToList().ChooseOneRandomly();
						enemyTeamKeys[i] = unitData.Item.GetServerCode();
					}
				}
			}
			else
			{
				levelDelta = gameState.profile.rndEnemyTeamDelta;
				enemyTeamKeys = gameState.profile.rndEnemyTeam;
			}

			gameState.profile.rndEnemyTeamDelta = levelDelta;
			gameState.profile.rndEnemyTeam = enemyTeamKeys;

			enemyTeam = new TeamData();

			for(int i=0; i<3; i++)
			{
				// First() throws if no collection item carries this code.
				CollectionItem item = DataManager.I.collectionManager.GetItemsWithLabelValue("code", enemyTeamKeys[i]).First();
				// Enemy units start at level 1; RefreshEnemyTeamLevels sets their real levels
				// right after.
				enemyTeam.Add(item.key, 1);
			}

			RefreshEnemyTeamLevels();
		}

		/// <summary>
		/// The difficulty is ignored; only the levels are recomputed.
		/// </summary>
		public void RefreshTeam(MatchDifficulty difficulty)
		{
			RefreshEnemyTeamLevels();
		}

		private void RefreshEnemyTeamLevels()
		{
			GameState gameState = DataManager.I.GetGameState();
			TeamData playerTeam = DataManager.I.teamManager.PlayerTeam;

			// Calculate the sum team level of the enemy units
			int enemyTeamDelta = gameState.profile.rndEnemyTeamDelta;
			// Example: player levels 4+5+6 = 15 with delta -2 give an enemy sum of 13.
			int sumEnemyTeamLevel = playerTeam.SumTeamLevel + enemyTeamDelta;

			// Clamp the sum team level
			sumEnemyTeamLevel = UnityEngine.Mathf.Clamp(sumEnemyTeamLevel, 1, 3 * ConfigManager.I.battleConfig.maxLevel);

			// Cap the level delta in case the sum team level was clamped
			enemyTeamDelta = sumEnemyTeamLevel - playerTeam.SumTeamLevel;

			// Calculate the individual level delta for each unit
			int levelDeltaLeft = UnityEngine.Mathf.Abs(enemyTeamDelta);
			int oneTimeSign = (int) UnityEngine.Mathf.Sign(enemyTeamDelta);

			// If the user has leveled up his units and wants to play, always check the new deltas
			if(playerTeam.SumTeamLevel != unitsLastLevel.Sum() - enemyTeamDelta)
			{
				// Calculate the level of each enemy unit from the level of the player unit in the same slot
				for(int i=0; i<3; i++)
				{
					UnitData playerUnitData = playerTeam.GetUnitDataAtSlot(i);
					int unitLevel = playerUnitData.Level;

					// Force minimum level 5 for lord units
					if( enemyTeam.GetUnitDataAtSlot( i ).ViewData.lord )
					{
						unitLevel = UnityEngine.Mathf.Max(5, unitLevel);
					}

					// With a 30% chance, apply part of the level delta to this unit
					if( UnityEngine.Random.value < 0.3f && levelDeltaLeft > 0)
					{
						int rndMaxDifference = UnityEngine.Mathf.Min(levelDeltaLeft, 2);

						// The integer Random.Range excludes its upper bound, so this is always 1.
						// Each unit takes at most one level of the delta.
						int levelDelta = UnityEngine.Random.Range(1, rndMaxDifference) * (int) UnityEngine.Mathf.Sign(enemyTeamDelta);
						int prevLevel = unitLevel;

						unitLevel += levelDelta;

						// Clamp the individual unit level between 1 and the max level
						unitLevel = UnityEngine.Mathf.Clamp(unitLevel, 1, ConfigManager.I.battleConfig.maxLevel);

						// Force minimum level 5 for lord units
						if( enemyTeam.GetUnitDataAtSlot( i ).ViewData.lord )
						{
							unitLevel = UnityEngine.Mathf.Max(5, unitLevel);
						}

						// Recalculate the level delta for the opponent in case the individual level had to be clamped
						levelDelta = UnityEngine.Mathf.Abs(unitLevel - prevLevel);
						levelDeltaLeft -= levelDelta;
					}

					enemyTeam.GetUnitDataAtSlot(i).ForceLevel(unitLevel);
					unitsLastLevel[i] = unitLevel;
				}

				// If there still is a delta left, just apply it to the last unit
				if(levelDeltaLeft > 0)
				{
					const int lastUnitIdx = 2;
					UnitData unitData = enemyTeam.GetUnitDataAtSlot(lastUnitIdx);
					int unitLevel = unitData.Level + levelDeltaLeft * oneTimeSign;

					// Clamp the individual unit level between 1 and the max level
					unitLevel = UnityEngine.Mathf.Clamp(unitLevel, 1, ConfigManager.I.battleConfig.maxLevel);

					// Force minimum level 5 for lord units
					if( unitData.ViewData.lord )
					{
						unitLevel = UnityEngine.Mathf.Max(5, unitLevel);
					}

					unitData.ForceLevel(unitLevel);
					unitsLastLevel[lastUnitIdx] = unitLevel;
				}
			}
			else // Otherwise use the already calculated levels
			{
				// The stored levels are reused without a new draw, so repeated refreshes show the
				// same enemy levels.
				for(int i=0; i<unitsLastLevel.Length; i++)
				{
					enemyTeam.GetUnitDataAtSlot(i).ForceLevel(unitsLastLevel[i]);
				}
			}
		}

		/// <summary>
		/// Draws the enemy level offset from cumulative config chances. Example: chances 0.1, 0.2,
		/// 0.3, 0.1 give thresholds 0.1, 0.3, 0.6, 0.7. A roll of 0.65 yields +1, and any roll
		/// above 0.7 yields 0.
		/// </summary>
		private int GenerateLevelDifference()
		{
			int levelDif = 0;
			float rndVal = UnityEngine.Random.value;

			// Cumulative probabilities for each level difference with the enemy team
			float levelM3Chance = ConfigManager.I.battleConfig.enemyLevelMinus3Chance;
			float levelM2Chance = levelM3Chance + ConfigManager.I.battleConfig.enemyLevelMinus2Chance;
			float levelM1Chance = levelM2Chance + ConfigManager.I.battleConfig.enemyLevelMinus1Chance;
			float levelP1Chance = levelM1Chance + ConfigManager.I.battleConfig.enemyLevelPlus1Chance;
			float levelP0Chance = 1;

			// Probability for generating your team with 3 units of difference with the enemy team
			if(rndVal <= levelM3Chance)
			{
				levelDif = -3;
			}
			// Probability for generating your team with 2 units of difference with the enemy team
			else if(rndVal <= levelM2Chance)
			{
				levelDif = -2;
			}
			// Probability for generating your team with 1 units of difference with the enemy team
			else if(rndVal <= levelM1Chance)
			{
				levelDif = -1;
			}
			// Probability for generating your team with 1 unit of difference with the enemy team
			else if(rndVal <= levelP1Chance)
			{
				levelDif = 1;
			}
			// Probability to generate your team with the same level of units than the enemy team
			else if(rndVal <= levelP0Chance)
			{
				levelDif = 0;
			}

			return levelDif;
		}
	}
}
