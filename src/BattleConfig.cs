/*
 * Battle tuning data kept as a Unity asset: formula constants, the experience curve, difficulty
 * and enemy-team chances, AI weights, damage colours, debug switches and animation tweens. The two
 * elemental lookups map an ElementalAttackType to that type's modifier or random range. The AI
 * tick properties forward to whichever AIConfig CurrentAIConfig selects from DataManager's match
 * manager. That selection is re-read on every access, so the result follows the match currently
 * configured. The experience curve and gain fields are overwritten in place at startup by
 * ConfigManager.OverrideConfigWithLiveData.
 */
using System;
using UnityEngine;
using RenraVio.Battle;

namespace RenraVio
{
	/// <summary>
	/// One movement's curves and speed; four instances below are used for the physical, elemental,
	/// return and slot-change movements.
	/// </summary>
	[Serializable]
	public class BattleTween
	{
		public AnimationCurve curveX;
		public AnimationCurve curveZ;
		public AnimationCurve jumpY;
		public float speed;
	}

	/// <summary>
	/// Per-difficulty AI tuning. Its two tick counts are read through aiElementalPowerEveryTicks
	/// and aiSwitchRotationEveryTicks, which pick the instance via CurrentAIConfig.
	/// </summary>
	[Serializable]
	public class AIConfig
	{
		public float difficultyRatio;
		public int elementalPowerEveryTicks;
		public int switchRotationEveryTicks;
	}

	[CreateAssetMenu]
	public class BattleConfig : ScriptableObject
	{
		[Header("General")]
		public int nStats;
		public float attackTimeResolution;
		public int bigNumbersMultiplier;

		[Header("Position")]
		public float slotAttackModifier;
		public float slotDefenseModifier;

		[Header("Defense")]
		public int vitalityToHealth;
		public int defenseMultipier;

		[Header("Physical Attack")]
		public float physicalAttackToDamage;
		public float physicalAttackRandomRange;
		public float baseAttackSeconds;

		[Header("Elemental Attack")]
		public float elementalStrengthModifier;
		public float elementalAttackModifier1;
		public float elementalAttackModifier2;

		public float elementalAttackRandomRange1;
		public float elementalAttackRandomRange2;

		[Header("Elemental Energy")]
		public int baseElementalPowerCap;

		public float hitPhysicalReceivedElementalPowerMultiplier;
		public float hitElementalReceivedElementalPowerMultiplier;
		public float hitInflictedElementalPowerMultiplier;

		[Header("Focus")]
		public float focusDamageMultiplier;

		public int focusGainedPerTick;
		public float focusPowerPartMultiplier;

		[Header("Hyperbeast")]
		public int hyperbeastElementalAttack;
		public float hyperbeastElementalIncreasePerLevel;
		public float hyperbeastRandomRange;

		[Header("Experience")]
		public int startLevel;
		/// <summary>
		/// UnitState.Level clamps stored levels to the range 1 to this value on every read.
		/// </summary>
		public int maxLevel;
		/// <summary>
		/// This field and the five gain fields from baseExpGainedPerBattle through
		/// challengeExpMultiplier come from the config sheet at startup. expToLevelSlope is
		/// replaced the same way. lossExpMultiplier keeps the asset value.
		/// </summary>
		public int expToReachLevelTwo;
		public float expToLevelSlope;
		public int baseExpGainedPerBattle;
		public float sigmaExpBonus;
		public int maxExpBonus;
		public float difficultyExpMultiplier;
		public float challengeExpMultiplier;
		public float lossExpMultiplier;

		[Header("Gameplay")]
		public bool physicalAttackTurnBased;

		[Header("Difficulty")]
		public bool difficultyChangesEnemyHealth;

		public bool difficultyChangesEnemyPhysicalAttack;
		public bool difficultyChangesEnemyElementalAttack;

		public int nNerfedBattles;
		public float nerfedBattleDifficulty;
		public AIConfig easyAIConfig;
		public AIConfig normalAIConfig;
		public AIConfig hardAIConfig;
		public AIConfig defaultChallengeAIConfig;

		[Header("Enemy Team")]
		public float enemyLevelMinus1Chance;
		public float enemyLevelMinus2Chance;
		public float enemyLevelMinus3Chance;
		public float enemyLevelPlus1Chance;

		[Header("AI")]
		public bool aiEnabled;
		public bool aiPlayerTeam;
		[Header("AI - Powers")]
		public float aiStrongPowerChance;
		public float aiRotateBeforePowerChance;

		/// <summary>
		/// Range only constrains the inspector slider to 0 to 2; values assigned from code are not
		/// clamped.
		/// </summary>
		[Header("AI - Weights")]
		[Range(0.0f, 2.0f)]
		public float aiWeaknessWeight;

		[Range(0.0f, 2.0f)]
		public float aiPhysicalWeight;

		[Range(0.0f, 2.0f)]
		public float aiElementalWeight;

		[Range(0.0f, 2.0f)]
		public float aiKeepSlotWeight;

		[Range(0.0f, 2.0f)]
		public float aiSurvivalWeight;

		[Range(0.0f, 2.0f)]
		public float aiFinisherWeight;

		public float aiWeakElementScore;
		public float aiNeutralElementScore;
		public float aiStrongElementScore;

		[Header("Damage Colors")]
		public Color damageColorVeryLow;
		public Color damageColorLow;
		public Color damageColorNormal;
		public Color damageColorHigh;
		public Color damageColorVeryHigh;

		[Header("Debug")]
		public bool ultraSpeedForDebug;

		public bool testVFX;
		public bool instantAnimations;
		public bool instantBattle;
		public int instantBattlesNumber;

		public bool battleVerbose;
		public bool aiVerbose;

		public bool fixedDamage;
		public bool forceHyperbeastsUnlocked;
		public bool forceSpecialIntroUnlocked;
		public bool useDebugColors;
		public bool useForcedOpponents;
		public string[] forcedOpponentKeys;

		[Header("Animation")]
		public float physicalAttackDefaultDuration;

		public float elementalAttackDefaultDuration;
		public BattleTween physicalBattleTween;
		public BattleTween elementalBattleTween;
		public BattleTween returnBattleTween;
		public BattleTween slotChangeTween;

		public float receiveDamageAnimDelay;
		public float prepareAttackAnimDelay;
		public float executeAttackAnimDelay;
		public float specialAttackDurationOffset;

		/// <summary>
		/// Normal maps to elementalAttackModifier1 and Strong to elementalAttackModifier2. Any
		/// other enum value throws, so a new ElementalAttackType needs a case here and in
		/// GetAttackRandomRange.
		/// </summary>
		public float GetAttackMultiplier(ElementalAttackType elementalAttackType)
		{
			switch (elementalAttackType)
			{
				case ElementalAttackType.Normal:
					return elementalAttackModifier1;
				case ElementalAttackType.Strong:
					return elementalAttackModifier2;
				default:
					throw new ArgumentOutOfRangeException("elementalAttackType", elementalAttackType, null);
			}
		}

		/// <summary>
		/// Uses the same Normal to 1 and Strong to 2 pairing as GetAttackMultiplier, and throws for
		/// any other type.
		/// </summary>
		public float GetAttackRandomRange(ElementalAttackType elementalAttackType)
		{
			switch (elementalAttackType)
			{
				case ElementalAttackType.Normal:
					return elementalAttackRandomRange1;
				case ElementalAttackType.Strong:
					return elementalAttackRandomRange2;
				default:
					throw new ArgumentOutOfRangeException("elementalAttackType", elementalAttackType, null);
			}
		}

		/// <summary>
		/// Resolved through CurrentAIConfig on each read, so the value changes with the current
		/// match's type and difficulty.
		/// </summary>
		public int aiElementalPowerEveryTicks
		{
			get
			{
				return CurrentAIConfig.elementalPowerEveryTicks;
			}
		}

		public int aiSwitchRotationEveryTicks
		{
			get
			{
				return CurrentAIConfig.switchRotationEveryTicks;
			}
		}

		/// <summary>
		/// Match type is checked first: a Challenge match uses defaultChallengeAIConfig whatever
		/// its difficulty. Otherwise Easy, Normal and Hard pick their own config, and any other
		/// difficulty falls back to easyAIConfig. For example, a Hard challenge gets
		/// defaultChallengeAIConfig, while a Hard non-challenge match gets hardAIConfig.
		/// </summary>
		public AIConfig CurrentAIConfig
		{
			get
			{
				if (Singleton<DataManager>.I.matchManager.MatchConfig.MatchType == Battle.MatchType.Challenge)
				{
					return defaultChallengeAIConfig;
				}
				switch (Singleton<DataManager>.I.matchManager.MatchConfig.Difficulty)
				{
					case MatchDifficulty.Easy:
						return easyAIConfig;
					case MatchDifficulty.Normal:
						return normalAIConfig;
					case MatchDifficulty.Hard:
						return hardAIConfig;
				}
				return easyAIConfig;
			}
		}
	}

}
