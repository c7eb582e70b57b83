/*
 * Computes the battle numbers from unit stats and config: health, attack timing, elemental and
 * focus power caps and gains, damage for physical, elemental and hyperbeast attacks, experience
 * curves, and the player score. Most damage formulas share one shape, attack × (D −
 * defence/attack) / D, where D is the config defenseMultipier. The result is then scaled by
 * element modifiers, bigNumbersMultiplier, difficulty and an optional random spread, and clamped
 * to at least 1. Overloads that take BattleUnit read the UnitData and position multipliers and
 * pass IsEnemyTeam as the difficulty flag. Level-based values grow through RoundedPower. The
 * experience table must be built through InitialiseData before ExperienceToLevel is called.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace RenraVio.Battle
{
	public static class BattleFormulas
	{
		/// <summary>
		/// Entry i holds the total experience needed to reach level i + 1, so entry 0 is always 0.
		/// </summary>
		private static List<int> ExperienceToLevelCache;

		public static int MaxHealth(BattleUnit battleUnit)
		{
			return MaxHealth(battleUnit.UnitData, battleUnit.BattleTeam.Data.IsEnemyTeam);
		}

		public static int MaxHealth(UnitData unitData, bool affectedByDifficulty)
		{
			// The difficulty ratio only applies when the unit is affected by difficulty and the
			// config lets difficulty change enemy health; otherwise the factor is 1.
			float multiplier = DataManager.I.matchManager.MatchConfig.DifficultyRatio;
			if (!affectedByDifficulty || !ConfigManager.I.battleConfig.difficultyChangesEnemyHealth)
			{
				multiplier = 1f;
			}
			return Mathf.RoundToInt(multiplier * unitData.GetStat(UnitStatIdentifier.vitality) * ConfigManager.BattleConfig.vitalityToHealth * ConfigManager.BattleConfig.bigNumbersMultiplier);
		}

		public static int AttackTicks(UnitData unitData)
		{
			return BattleManager.SecondsToTicks(AttackSeconds(unitData));
		}

		public static float AttackSeconds(UnitData unitData)
		{
			float baseSeconds = ConfigManager.BattleConfig.baseAttackSeconds;
			// Seconds per attack are inversely proportional to agility and snapped to a multiple
			// of attackTimeResolution. Example: base 2, agility 3, resolution 0.1 gives 0.667,
			// then 6.67 rounds to 7, giving 0.7 seconds.
			float seconds = (baseSeconds) * (1f / unitData.GetStat(UnitStatIdentifier.agility));
			float roundedSeconds = (Mathf.RoundToInt(seconds / ConfigManager.BattleConfig.attackTimeResolution)) * ConfigManager.BattleConfig.attackTimeResolution;

			return roundedSeconds;
		}

		public static int ElementalPowerCap(UnitData unitData)
		{
			int basis = ConfigManager.BattleConfig.baseElementalPowerCap;

			// The base cap grows 3% per level above 1. Example: base 100 at level 3 gives 103,
			// then 106.
			if (unitData.Level > 1)
			{
				basis = RoundedPower(basis, unitData.Level);
			}

			return basis * ConfigManager.BattleConfig.bigNumbersMultiplier;
		}

		public static int PerTickGainedElementalPower(UnitData unitData)
		{
			return 0;
		}

		/// <summary>
		/// Elemental hits and every other action type use separate config multipliers on the damage
		/// taken.
		/// </summary>
		public static int PerHitReceivedElementalPower(int damageValue, BattleActionType actionType, UnitData unitData)
		{

			int gainedElementalPower;
			if (actionType == BattleActionType.ElementalAttack)
			{
				gainedElementalPower = Mathf.RoundToInt(damageValue * ConfigManager.BattleConfig.hitElementalReceivedElementalPowerMultiplier);
			}
			else
			{
				gainedElementalPower = Mathf.RoundToInt(damageValue * ConfigManager.BattleConfig.hitPhysicalReceivedElementalPowerMultiplier);
			}

			return gainedElementalPower;
		}

		public static int PerHitInflictedElementalPower(int damageValue, UnitData unitData)
		{
			return Mathf.RoundToInt(damageValue * ConfigManager.BattleConfig.hitInflictedElementalPowerMultiplier);
		}

		public static int PhysicalDPSFromTo(UnitData attackingUnit, UnitData defendingUnit, bool affectedByDifficulty, float positionDamageMultiplier = 1, float positionDefenseMultiplier = 1)
		{
			int singleHit = PhysicalAttackDamageFromTo(attackingUnit, defendingUnit, affectedByDifficulty, positionDamageMultiplier, positionDefenseMultiplier);
			float attackTime = AttackSeconds(attackingUnit);

			// DPS is one hit's damage divided by the seconds per attack. The hit includes the
			// random spread, so the result can vary between calls.
			return Mathf.RoundToInt(singleHit / attackTime);
		}

		public static int PhysicalAttackDamageFromTo(BattleUnit attackingUnit, BattleUnit defendingUnit)
		{
			return PhysicalAttackDamageFromTo(attackingUnit.UnitData, defendingUnit.UnitData, attackingUnit.BattleTeam.Data.IsEnemyTeam, attackingUnit.PositionAttackMultiplier, defendingUnit.PositionDefenseMultiplier);
		}

		public static int PhysicalAttackDamageFromTo(UnitData attackingUnit, UnitData defendingUnit, bool affectedByDifficulty, float positionAttackMultiplier = 1, float positionDefenseMultiplier = 1, bool elementalDamage = false)
		{
			float multiplier = DataManager.I.matchManager.MatchConfig.DifficultyRatio;
			if (!affectedByDifficulty || !ConfigManager.I.battleConfig.difficultyChangesEnemyPhysicalAttack)
			{
				multiplier = 1f;
			}

			float attackPhysical = attackingUnit.GetStat(UnitStatIdentifier.attackPhysical);
			float defencePhysical = defendingUnit.GetStat(UnitStatIdentifier.defencePhysical);
			int defenseMultipier = ConfigManager.BattleConfig.defenseMultipier;
			float elementModifierAgainst = ElementsHelper.GetElementModifierAgainst(attackingUnit.Element, defendingUnit.Element);
			float fromStatToDamage = ConfigManager.BattleConfig.physicalAttackToDamage;

			attackPhysical *= positionAttackMultiplier;
			defencePhysical *= positionDefenseMultiplier;

			//Formula means: Attack x (Defense - (Defense/Attack))
			float damage = attackPhysical * fromStatToDamage * ((defenseMultipier) - (defencePhysical * (1f / (attackPhysical))))/(defenseMultipier);

			//Happens at ElementalAttackDamageFromTo
			if (elementalDamage == false)
			{
				damage *= elementModifierAgainst;
				damage *= ConfigManager.BattleConfig.bigNumbersMultiplier;
				damage *= multiplier;
				// The random spread is skipped when no BattleManager exists, when fixedDamage is
				// set, or in tutorial battles. Formulas evaluated outside a battle are therefore
				// deterministic.
				if (BattleManager.I != null && !ConfigManager.BattleConfig.fixedDamage && !BattleManager.I.IsTutorialBattle)
				{
					damage *= (1f + Random.Range(-ConfigManager.BattleConfig.physicalAttackRandomRange, ConfigManager.BattleConfig.physicalAttackRandomRange));
				}
			}
			return Mathf.Max(1,Mathf.RoundToInt(damage));
		}

		public static int ElementalAttackDamageFromTo(ElementalAttackType elementalAttackType, bool withSpecial, BattleUnit attackingUnit, BattleUnit defendingUnit)
		{
			return ElementalAttackDamageFromTo(elementalAttackType, withSpecial, attackingUnit.UnitData, defendingUnit.UnitData, attackingUnit.BattleTeam.Data.IsEnemyTeam, attackingUnit.PositionAttackMultiplier, defendingUnit.PositionDefenseMultiplier);
		}

		public static int ElementalAttackDamageFromTo(ElementalAttackType elementalAttackType, bool withSpecial, UnitData attackingUnit, UnitData defendingUnit, bool affectedByDifficulty, float positionAttackMultiplier = 1, float positionDefenseMultiplier = 1)
		{
			float multiplier = DataManager.I.matchManager.MatchConfig.DifficultyRatio;
			if (!affectedByDifficulty || !ConfigManager.I.battleConfig.difficultyChangesEnemyElementalAttack)
			{
				multiplier = 1f;
			}

			float attackElemental = attackingUnit.GetStat(UnitStatIdentifier.attackElemental);
			float defenceElemental = defendingUnit.GetStat(UnitStatIdentifier.defenceElemental);
			int defenseMultipier = ConfigManager.BattleConfig.defenseMultipier;
			float elementModifierAgainst = ElementsHelper.GetElementModifierAgainst(attackingUnit.Element, defendingUnit.Element);
			// The elemental part always uses the Strong multiplier as its base. The chosen attack
			// type only enters through hybridMultiplier, half its own multiplier, which scales the
			// elemental and physical parts together. Example: if Strong is 2, a Strong attack
			// gives a hybrid factor of 1.
			float baseMultiplier = ConfigManager.BattleConfig.GetAttackMultiplier(ElementalAttackType.Strong);
			float anyMultiplier = ConfigManager.BattleConfig.GetAttackMultiplier(elementalAttackType);
			float hybridMultiplier = anyMultiplier / 2;
			float focusMultiplier = withSpecial ? ConfigManager.BattleConfig.focusDamageMultiplier : 1;

			if (BattleManager.I != null)
			{
				if (BattleManager.I.verboseBattle)
				{
					Debug.Log("Element strength multiplier from " + attackingUnit.Name + " to " + defendingUnit.Name + ": " + elementModifierAgainst);
				}
			}

			attackElemental *= positionAttackMultiplier;
			defenceElemental *= positionDefenseMultiplier;

			//Formula means: Attack x (Defense - (Defense/Attack))
			float damage = attackElemental * baseMultiplier * ((defenseMultipier) - (defenceElemental * (1f / (attackElemental)))) / (defenseMultipier);

			//Add Physical Damage
			damage += PhysicalAttackDamageFromTo(attackingUnit, defendingUnit, affectedByDifficulty, positionAttackMultiplier, positionDefenseMultiplier, elementalDamage: true);

			//Hybrid replaces base multiplier
			damage *= hybridMultiplier;
			damage *= ConfigManager.BattleConfig.bigNumbersMultiplier;
			damage *= multiplier;
			damage *= elementModifierAgainst;
			// The focus multiplier is applied only when withSpecial is true. The random range
			// depends on the attack type.
			damage *= focusMultiplier;
			if (BattleManager.I != null && !ConfigManager.BattleConfig.fixedDamage && !BattleManager.I.IsTutorialBattle)
			{
				damage *= (1f + Random.Range(-ConfigManager.BattleConfig.GetAttackRandomRange(elementalAttackType), ConfigManager.BattleConfig.GetAttackRandomRange(elementalAttackType)));
			}

			return Mathf.Max(1, Mathf.RoundToInt(damage));
		}

		public static int ElementalPowerRequiredForNormalAttack(UnitData unitData)
		{
			// Integer division: a normal attack needs half the cap, rounded down, and a strong
			// attack needs the full cap.
			return ElementalPowerCap(unitData) / 2;
		}

		public static int ElementalPowerRequiredForStrongAttack(UnitData unitData)
		{
			return ElementalPowerCap(unitData);
		}

		public static int MinDamageReceivedForCriticalHit(BattleUnit battleUnit)
		{
			// Example: a max health of 257 gives floor(51.4) = 51 damage as the critical
			// threshold.
			return Mathf.FloorToInt(MaxHealth(battleUnit) * 0.2f);
		}

		public static int HyperbeastAttackDamageTo(BattleUnit defendingUnit, Element hyperbeastElement)
		{
			// The hyperbeast's attack has no stats of its own. It is the config base grown by
			// RoundedPower to the defender's level, so it scales with whoever it hits.
			float elementalPower = RoundedPower(ConfigManager.BattleConfig.hyperbeastElementalAttack, defendingUnit.UnitData.Level);

			float defenceElemental = defendingUnit.GetStat(UnitStatIdentifier.defenceElemental);
			float positionDefenseMultiplier = defendingUnit.PositionDefenseMultiplier;
			int defenseMultipier = ConfigManager.BattleConfig.defenseMultipier;
			float elementModifierAgainst = ElementsHelper.GetElementModifierAgainst(hyperbeastElement, defendingUnit.Element);
			float baseMultiplier = ConfigManager.BattleConfig.GetAttackMultiplier(ElementalAttackType.Strong);

			defenceElemental *= positionDefenseMultiplier;

			//Formula means: Attack x (Defense - (Defense/Attack))
			float damage = elementalPower * ((defenseMultipier) - (defenceElemental * (1f / (elementalPower)))) / (defenseMultipier);
			damage *= elementModifierAgainst;
			damage *= baseMultiplier;
			damage *= ConfigManager.BattleConfig.bigNumbersMultiplier;

			// Difficulty only lowers hyperbeast damage: ratios above 1 are ignored.
			if (DataManager.I.matchManager.MatchConfig.DifficultyRatio <= 1f)
			{
				damage *= DataManager.I.matchManager.MatchConfig.DifficultyRatio;
			}
			if (!ConfigManager.BattleConfig.fixedDamage && !BattleManager.I.IsTutorialBattle)
			{
				damage *= (1 + (UnityEngine.Random.Range(-ConfigManager.BattleConfig.hyperbeastRandomRange, ConfigManager.BattleConfig.hyperbeastRandomRange)));
			}

			return Mathf.Max(1, Mathf.RoundToInt(damage));
		}

		/// <summary>
		/// Estimates damage against reference values instead of the defender's real defence. The
		/// unit's own attacks are computed against a defence of RoundedPower(70, level). A
		/// reference attacker with attack RoundedPower(90, level), or the hyperbeast when
		/// attackingUnit tests false, is computed against the defender's real defences. The return
		/// value is 1 divided by the product of the two damages.
		/// </summary>
		public static float MedianDamageTo(BattleUnit attackingUnit, BattleUnit defendingUnit, ElementalAttackType elementalAttackType, BattleActionType actionType)
		{
			//Formula Parameters
			int defenseMultipier = ConfigManager.BattleConfig.defenseMultipier;
			float defencePhysical = defendingUnit.GetStat(UnitStatIdentifier.defencePhysical);
			float defenceElemental = defendingUnit.GetStat(UnitStatIdentifier.defenceElemental);
			float baseMultiplier = ConfigManager.BattleConfig.GetAttackMultiplier(ElementalAttackType.Strong);

			float elementalMultiplier = 0;
			float physicalMultiplier = 0;
			float attackElemental = 1;
			float attackPhysical = 1;

			// For hyperbeast attacks the physical multiplier stays 0, so the physical terms
			// vanish. For PhysicalAttack the elemental multiplier stays 0 and the hybrid factor
			// falls back to the Strong multiplier.
			if (actionType == BattleActionType.HyperBeastAttack)
			{
				elementalMultiplier = ConfigManager.BattleConfig.GetAttackMultiplier(ElementalAttackType.Strong);
				attackElemental = RoundedPower(ConfigManager.BattleConfig.hyperbeastElementalAttack, defendingUnit.UnitData.Level);
			}
			else
			{
				if (actionType == BattleActionType.ElementalAttack)
				{
					elementalMultiplier = ConfigManager.BattleConfig.GetAttackMultiplier(elementalAttackType);
					attackElemental = attackingUnit.GetStat(UnitStatIdentifier.attackElemental);
				}
				physicalMultiplier = ConfigManager.BattleConfig.physicalAttackToDamage;
				attackPhysical = attackingUnit.GetStat(UnitStatIdentifier.attackPhysical);
			}

			float hybridMultiplier = (elementalMultiplier > 0 ? elementalMultiplier : baseMultiplier) / 2f;
			

			float elementalDamage = 0f;
			if (actionType != BattleActionType.PhysicalAttack)
			{
				//Formula means: Attack x (Defense - (Defense/Attack))
				elementalDamage = attackElemental * baseMultiplier * ((defenseMultipier) - (RoundedPower(70, defendingUnit.UnitData.Level) * (1f / attackElemental))) / (defenseMultipier); //Replaces defence elemental with workable value
			}
			float physicalDamage = attackPhysical * physicalMultiplier * ((defenseMultipier) - (RoundedPower(70, defendingUnit.UnitData.Level) * (1f / attackPhysical))) / (defenseMultipier); //Replaces defence with workable value

			float damage = (elementalDamage + physicalDamage) * hybridMultiplier;
			damage *= ConfigManager.BattleConfig.bigNumbersMultiplier;

			float elementalDamageFromHyper = 0;
			if (actionType != BattleActionType.PhysicalAttack)
			{ 
				//Formula means: Attack x (Defense - (Defense/Attack))
				elementalDamageFromHyper = RoundedPower(90, defendingUnit.UnitData.Level) * baseMultiplier * ((defenseMultipier) - (defenceElemental * (1f / RoundedPower(90, defendingUnit.UnitData.Level)))) / (defenseMultipier); //Replace attack with workable value
			}
			float physicalDamageFromHyper = RoundedPower(90, defendingUnit.UnitData.Level) * physicalMultiplier * ((defenseMultipier) - (defencePhysical * (1f / RoundedPower(90, defendingUnit.UnitData.Level)))) / (defenseMultipier); //Replace attack with workable value

			float damageFromBasicSource;
			if (attackingUnit)
			{
				damageFromBasicSource = (elementalDamageFromHyper + physicalDamageFromHyper) * hybridMultiplier;
			}
			else
			{
				damageFromBasicSource = RoundedPower(ConfigManager.BattleConfig.hyperbeastElementalAttack, defendingUnit.UnitData.Level) * elementalMultiplier * ((defenseMultipier) - (defenceElemental * (1f / RoundedPower(ConfigManager.BattleConfig.hyperbeastElementalAttack, defendingUnit.UnitData.Level)))) / (defenseMultipier); //Replace attack with workable value
			}
			damageFromBasicSource *= ConfigManager.BattleConfig.bigNumbersMultiplier;

			// The return value is built from both damages, which the verbose log below prints side
			// by side.
			float percentDamage = 1 / (damage * damageFromBasicSource);

			if (ConfigManager.BattleConfig.battleVerbose)
			{
				Debug.Log("------------------------");
				Debug.Log("Attacking: " + (attackingUnit ? attackingUnit.Name : "Hyperbeast") + " - Defending: " + defendingUnit.Name);
				Debug.Log("Attack Physical: " + attackPhysical + " - Defence Physical: " + defencePhysical);
				Debug.Log("Attack Elemental: " + attackElemental + " - Defence Elemental: " + defenceElemental);
				Debug.Log("Median <70 DEF> Damage: " + damage.ToString("0.00") + " - Median <90 ATK> Damage: " + damageFromBasicSource.ToString("0.00"));
			}

			return percentDamage;
		}

		public static int FocusPowerCap(TeamData teamData)
		{
			int total = 0;
			// Always reads slots 0 to 2, so the team must have units in those three slots. Each
			// unit adds its rounded weighted physical and elemental attack, and the sum is scaled
			// by bigNumbersMultiplier.
			for (int i = 0; i < 3; i++)
			{
				total += UnityEngine.Mathf.RoundToInt((teamData.GetUnitDataAtSlot(i).GetStat(UnitStatIdentifier.attackPhysical) * ConfigManager.BattleConfig.physicalAttackToDamage +
													   teamData.GetUnitDataAtSlot(i).GetStat(UnitStatIdentifier.attackElemental) * ConfigManager.BattleConfig.elementalAttackModifier2) * ConfigManager.BattleConfig.focusPowerPartMultiplier);
			}
			return total * ConfigManager.BattleConfig.bigNumbersMultiplier;
		}

		public static int FocusPowerRequiredForSpecialAttack(TeamData teamData)
		{
			return FocusPowerCap(teamData);
		}
       
		public static int PerElementalAttackGainedFocusPower(int damageValue, UnitData unitData)
		{
			return damageValue;
		}

		public static int PerTickGainedFocusPower()
		{
			return ConfigManager.BattleConfig.focusGainedPerTick * ConfigManager.BattleConfig.bigNumbersMultiplier;
		}

		#region Experience
		public static void BuildExperienceTable()
		{
			// Rebuilt from scratch on each call, with one entry per level from 1 to maxLevel.
			ExperienceToLevelCache = new List<int>();
			for (int level = 1; level <= ConfigManager.I.battleConfig.maxLevel; level++)
			{
				int exp = LevelToExperience(level);
				ExperienceToLevelCache.Add(exp);
			}
		}

		/// <summary>
		/// Returns the index of the first threshold above exp, which equals the reached level.
		/// Example: an exp equal to the level-2 threshold fails at index 1 and returns 2 at index
		/// 2. Exp at or past the last threshold returns maxLevel, and a negative exp returns 0.
		/// </summary>
		public static int ExperienceToLevel(int exp)
		{
			for (int i = 0; i < ConfigManager.I.battleConfig.maxLevel; i++)
			{
				if (exp < ExperienceToLevelCache[i])
				{
					return i;
				}
			}
			return ConfigManager.I.battleConfig.maxLevel;
		}

		private static int LevelToExperienceGain(int level)
		{
			if (level == 1)
			{
				return 0;
			}

			float maxGain = ConfigManager.I.battleConfig.expToReachLevelTwo;
			float slope = ConfigManager.I.battleConfig.expToLevelSlope;
			// Consecutive differences of maxGain × (L − 1)^(1 + slope), so totals follow that
			// power curve apart from flooring. Example: maxGain 100 and slope 0.5 give 100 for
			// level 2 and floor(182.8) = 182 for level 3.
			int expToNextLevel = Mathf.FloorToInt(maxGain * (Mathf.Pow(level - 1, 1 + slope) - Mathf.Pow(level - 2, 1 + slope)));
			return expToNextLevel;
		}

		public static int LevelToExperience(int level)
		{
			int exp = 0;
			// Level 0 or below sums nothing and returns 0, which PrintStats relies on for the
			// level-1 difference.
			for (int i = 1; i <= level; i++)
			{
				exp += LevelToExperienceGain(i);
			}
			return exp;
		}

		public static int ExpGainedPerBattle(bool playerWon, UnitData unitData, TeamData enemyTeam)
		{
			int levelDiff = enemyTeam.AvgTeamLevel - unitData.Level;
			// A logistic curve mapped to the range −1 to 1. An equal average level gives 0.
			// Tougher enemy teams push toward +maxExpBonus and weaker ones toward −maxExpBonus.
			float expBonusMalus = 2 * (1 / (1 + Mathf.Exp(-ConfigManager.I.battleConfig.sigmaExpBonus * levelDiff)) - 0.5f);
			expBonusMalus *= ConfigManager.I.battleConfig.maxExpBonus;

			float gainedExp = ConfigManager.I.battleConfig.baseExpGainedPerBattle + expBonusMalus;

			// A Challenge match takes the challenge multiplier alone; otherwise Hard raises and
			// Easy lowers the gain by the same fraction. The loss multiplier is added afterwards
			// on top.
			if(DataManager.I.matchManager.MatchConfig.MatchType == MatchType.Challenge)
			{
				gainedExp *= 1f + ConfigManager.I.battleConfig.challengeExpMultiplier;
			}
			else if(DataManager.I.matchManager.MatchConfig.Difficulty == MatchDifficulty.Hard)
			{
				gainedExp *= 1f + ConfigManager.I.battleConfig.difficultyExpMultiplier;
			}
			else if(DataManager.I.matchManager.MatchConfig.Difficulty == MatchDifficulty.Easy)
			{
				gainedExp *= 1f - ConfigManager.I.battleConfig.difficultyExpMultiplier;
			}

			if(!playerWon)
			{
				gainedExp *= 1f + ConfigManager.I.battleConfig.lossExpMultiplier;
			}

			return Mathf.RoundToInt(gainedExp);
		}

		public static int ComputeCurrentScore()
		{
			int score = 0;
			int challengeLevel = DataManager.I.GetGameState().profile.challengelevel;
			int winStreak = DataManager.I.GetGameState().profile.winstreak;
			int battles = DataManager.I.GetGameState().profile.totalbattles;
			int wins = DataManager.I.GetGameState().profile.totalwins;
			// Sums the levels of unlocked units only. The 3 subtracted presumably leaves the first
			// levels of three starting units out of the score.
			int lvSum = DataManager.I.unitManager.UnitDatas.Where(u => DataManager.I.unlockManager.IsUnlocked(u.Item)).Sum(u => u.Level);
			int finalLvSum = lvSum- 3;
			if(finalLvSum<0)
			{
				finalLvSum = 0;
				Debug.LogWarning("Errore: impossibile avere meno di 3 come somma dei livelli dei Selmebex!");
			}
			int finalLosses = battles - wins;
			if (finalLosses < 0)
			{
				finalLosses = 0;
                Debug.LogWarning("Errore: impossibile avere piu vittorie che partite fatte!");
			}
			// Example: challenge level 2, 14 battles, 10 wins, level sum 15 gives 2000 + 200 − 40
			// + 360 = 2520. Negative totals are clamped to 0.
			score = 1000 * challengeLevel + 20 * wins - 10 * finalLosses + 30 * finalLvSum; 

			if (score < 0)
			{
				score = 0;
			}

			return score;
		}

		#endregion

		public static string EvaluateFormula(string formulaName, UnitData unitData)
		{
			switch (formulaName)
			{
				case "maxhealth":
					return MaxHealth(unitData, false).ToString();
				case "elementalpower1":
					// Each formula runs against a freshly built UnitData used as a reference
					// defender, with difficulty off. Unknown names throw.
					return ElementalAttackDamageFromTo(ElementalAttackType.Normal, false, unitData, new UnitData(null, true), false).ToString();
				case "elementalpower2":
					return ElementalAttackDamageFromTo(ElementalAttackType.Strong, false, unitData, new UnitData(null, true), false).ToString();
				case "physicaldps":
					return PhysicalDPSFromTo(unitData, new UnitData(null, true), false).ToString();
				case "physicaldamage":
					return PhysicalAttackDamageFromTo(unitData, new UnitData(null, true), false).ToString();
			}
			throw new System.Exception("NO formula named " + formulaName);
		}

		public static void InitialiseData()
		{			
			BuildExperienceTable();
		}

		public static void PrintStats()
		{
			string res = "Level thresholds:";
			// Prints thresholds up to level 50 and, for exp in steps of 5000, the level reached,
			// which needs the cache to be built first.
			for (int i = 1; i <= 50; i++)
			{
				int expThreshold = LevelToExperience(i) - LevelToExperience(i - 1);
				res += ("\n" + i + "  requires " + LevelToExperience(i) + " exp \t ( " + expThreshold + " from previous level)");
			}
			for (int i = 0; i <= 50; i++)
			{
				int exp = i * 5000;
				res += ("\nWith " + exp + " we'd be at level " + ExperienceToLevel(exp));
			}
			res += " \nTotal battles: " + LevelToExperience(50) / ConfigManager.I.battleConfig.baseExpGainedPerBattle;
			Debug.Log(res);
		}

		public static int RoundedPower(int basis, int power)
		{
			// Grows basis by 3% per step, rounding each step, for power − 1 steps. A power of 1 or
			// below returns basis unchanged.
			for (int i = 1; i < power; i++)
			{
				basis = Mathf.RoundToInt(basis * 1.03f);
			}
			return basis;
		}
	}
}
