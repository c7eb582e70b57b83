/*
 * Describes each unit's static data and its runtime state. UnitConfigData assets bundle view
 * settings (scale, element, lord flag, per-action effect timing) with per-level stat tables.
 * UnitData wraps a collection item and a level and experience state, and, depending on the
 * useGoogleSheets flag, reads view and battle data either from the loaded asset or from sheet rows
 * it parses and caches on first access. Stat lookups go through GetStat, which answers level and
 * experience from the state and other labels from the current level's stat row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RenraVio.Battle;
using UnityEngine;
using box;

namespace RenraVio.Battle
{
	/// <summary>
	/// CreateAssetMenu adds this type to the editor's asset creation menu, so view and stat data
	/// can be authored as assets.
	/// </summary>
	[CreateAssetMenu]
	public class UnitConfigData : ScriptableObject
	{
		public UnitViewData unitViewData;
		public UnitBattleData unitBattleData;

		/// <summary>
		/// Same derivation as UnitDefinition.Key but from the asset's own name, so an asset named
		/// "gredd_battledata" gives "Gredd".
		/// </summary>
		public string Key
		{
			get
			{
				string baseName = name.Split('_')[0];
				return baseName.Substring(0, 1).ToUpper() + baseName.Substring(1, baseName.Length - 1).ToLower();
			}
		}
	}

	[Serializable]
	public class UnitActionData
	{
		// Common to all
		public float vfxDuration;
		public bool isMelee;
	}

	[Serializable]
	public class UnitViewData
	{
		public float scale = 0.25f;
		public bool lord;
		public Element element;
		public UnitActionData physical;
		public UnitActionData power1;
		public UnitActionData power2;
		public float title_scale;
		public int title_dx = 0;
		public int title_dy = 0;
		public int focus_dy = 0;

		/// <summary>
		/// A physical attack maps to physical, an elemental attack to power1 for Normal or power2
		/// for Strong; any other combination throws ArgumentOutOfRangeException.
		/// </summary>
		public UnitActionData GetActionData( BattleActionType actionType,
			ElementalAttackType elementalType )
		{
			switch( actionType )
			{
				case BattleActionType.PhysicalAttack:
					return physical;
				case BattleActionType.ElementalAttack:
					switch( elementalType )
					{
						case ElementalAttackType.Normal:
							return power1;
						case ElementalAttackType.Strong:
							return power2;
						default:
							throw new ArgumentOutOfRangeException( "elementalType", elementalType, null );
					}
				default:
					throw new ArgumentOutOfRangeException( "actionType", actionType, null );
			}
		}
	}

	[Serializable]
	public class UnitBattleData
	{
		public LevelStats[] levels;

		/// <summary>
		/// Levels are 1-based: level 1 reads levels[0]. A level of 0 or one beyond the array length
		/// throws.
		/// </summary>
		public LevelStats GetStats( int level )
		{
			return levels[level - 1];
		}
	}

	[Serializable]
	public class LevelStats
	{
		public int[] stats;
	}
}

namespace RenraVio.Battle
{
	/// <summary>
	/// A new unit starts at the configured start level with the experience that level needs, so
	/// Level and Experience agree until ForceLevel or ForceExperience changes only one of them.
	/// </summary>
	public class UnitData
	{
		[Serializable]
		public class UnitState
		{
			public int level;
			public int experience;
		}

		private CollectionItem collectionItem;
		private UnitConfigData unitConfigData;
		private UnitState state;
		private bool isTrainingUnit;
		private UnitBattleData battleData;
		private UnitViewData viewData;

		/// <summary>
		/// Non-training units load their asset by key, e.g. key "Gredd" loads
		/// "Config/Battle/Gredd_battledata". Training units skip the load; GetLeveledStat answers
		/// their stats with constants instead.
		/// </summary>
		public UnitData( CollectionItem collectionItem, bool isTrainingUnit = false)
		{
			this.collectionItem = collectionItem;
			this.isTrainingUnit = isTrainingUnit;

			int level = ConfigManager.I.battleConfig.startLevel;
			state = new UnitState() { level = level, experience = BattleFormulas.LevelToExperience( level ) };
			if( !isTrainingUnit )
			{
				unitConfigData = Resources.Load<UnitConfigData>( "Config/Battle/" + ItemKey + "_battledata");
			}
		}

		public CollectionItem Item
		{
			get
			{ 
				return collectionItem;
			}
		}
		public bool IsTrainingUnit { get { return isTrainingUnit; } }
		/// <summary>
		/// Reports 1 for every unit while the profile is in tutorial mode, whatever the stored
		/// level; LevelIgnoreTutorial gives the stored value.
		/// </summary>
		public int Level
		{
			get
			{
				if (DataManager.I.profileManager.IsTutorial)
				{
					return 1;
				}
				else
				{
					return state.level;
				}
			}
		}
		public int LevelIgnoreTutorial
		{
			get
			{
				return state.level;
			}
		}
		public int Experience { get { return state.experience; } }

		public string Name
		{
			get
			{
				if (isTrainingUnit)
				{
					return Localization.GetText("name_ShadowTrooper", true);
				}
				return collectionItem.LocalizedName;
			}
		}

		public string Description
		{
			get
			{
				return collectionItem.LocalizedDescription;
			}
		}

		public string ItemKey
		{
			get
			{
				return collectionItem.key;
			}
		}

		/// <summary>
		/// With fake stats on, each read returns a new random value among the first four enum
		/// values, since integer Random.Range excludes the upper bound.
		/// </summary>
		public Element Element {
			get {
				if( isTrainingUnit )
				{
					return RenraVio.Battle.Element.NONE;
				}

				if( ConfigManager.I.appConfig.useFakeBattleStats )
				{
					return (Element) UnityEngine.Random.Range( 0, 4 );
				}

				return ViewData.element;
			}
		}

		/// <summary>
		/// With fake stats on, every label, level and experience included, returns 1. Otherwise
		/// level and experience come from the state and other labels from the stat table at the
		/// current Level, which is 1 in tutorial mode.
		/// </summary>
		public int GetStat(string label)
		{
			if( ConfigManager.I.appConfig.useFakeBattleStats )
			{
				return 1;
			}

			if (label=="level")
			{
				return Level;
			}
			else if (label == "experience")
			{
				return Experience;
			}
			else
			{
				return GetLeveledStat( Level, label );
			}
		}

		/// <summary>
		/// Levels above maxLevel are lowered to it; lower levels are passed through unchanged to
		/// GetStats.
		/// </summary>
		private int GetLeveledStat(int level, string label)
		{
			if( ConfigManager.I.appConfig.useFakeBattleStats )
			{
				return 1;
			}

			if(level > ConfigManager.I.battleConfig.maxLevel )
			{
				level = ConfigManager.I.battleConfig.maxLevel;
			}

			// Labels map to stat columns: vitality 0, agility 1, attackPhysical 2, defencePhysical
			// 3, attackElemental 4, defenceElemental 5. Training units get 1 for vitality and 0
			// for the rest without touching BattleData; an unknown label throws.
			int labelIndex = -1;
			switch( label )
			{
			case "vitality":
				if( isTrainingUnit )
				{
					return 1;
				}
				labelIndex = 0;
				break;
			case "agility":
				if( isTrainingUnit )
				{
					return 0;
				}
				labelIndex = 1;
				break;
			case "attackPhysical":
				if( isTrainingUnit )
				{
					return 0;
				}
				labelIndex = 2;
				break;
			case "defencePhysical":
				if( isTrainingUnit )
				{
					return 0;
				}
				labelIndex = 3;
				break;
			case "attackElemental":
				if( isTrainingUnit )
				{
					return 0;
				}
				labelIndex = 4;
				break;
			case "defenceElemental":
				if( isTrainingUnit )
				{
					return 0;
				}
				labelIndex = 5;
				break;
			default:
				throw new Exception( "No stat named '" + label + "' found" );
			}
			LevelStats stats = BattleData.GetStats( level );
			return stats.stats[labelIndex];
		}

		public void ForceExperience( int exp )
		{
			state.experience = exp;
		}

		/// <summary>
		/// Sets the level alone and leaves experience unchanged, so a later AddExperience
		/// recomputes the level from experience and replaces this value.
		/// </summary>
		public void ForceLevel( int level )
		{
			state.level = level;
		}

		public override string ToString()
		{
			return ItemKey + " LVL " + Level;
		}

		public UnitBattleData BattleData
		{
			get
			{
				// With useGoogleSheets set, the table is built once and cached in battleData. It
				// allocates maxLevel levels of nStats values; stat j of level n comes from the
				// j-th sheet row whose key equals ItemKey, in the column named n, e.g. level 3
				// stat 2 reads statRows[2], column "3". Empty or unparsable cells are logged and
				// left at 0; fewer matching rows than nStats throws.
				if (ConfigManager.I.appConfig.useGoogleSheets)
				{
					if (battleData != null)
					{
						return battleData;
					}

					SheetInterface battleSheet = SheetDataManager.I.BattleDataSheet;
					List<int> statRows = battleSheet.RowIndicesWithValue("key", ItemKey);

					battleData = new UnitBattleData();

					int nLevels = ConfigManager.I.battleConfig.maxLevel;

					battleData.levels = new LevelStats[nLevels];
					for (int i = 0; i < battleData.levels.Length; i++)
					{
						int nStats = ConfigManager.I.battleConfig.nStats;
						battleData.levels[i] = new LevelStats();
						battleData.levels[i].stats = new int[nStats];
						int levelIndex = i + 1;
						for (int j = 0; j < nStats; j++)
						{
							string value = battleSheet.GetValue(statRows[j], levelIndex.ToString());
							if (string.IsNullOrEmpty(value))
							{
								Debug.Log("LVL " + levelIndex + " STAT " + j + ": " + value);
							}
							else
							{
								try
								{
									battleData.levels[i].stats[j] = int.Parse(value);
								}
								catch (Exception)
								{
									Debug.Log("Exception trying to read stat at LVL " + levelIndex + " STAT " + j + ": " + value);
								}
							}
						}
					}

					return battleData;
				}
				else
				{
					return unitConfigData.unitBattleData;
				}
			}
		}

		public UnitViewData ViewData
		{
			get
			{
				// Cached in viewData after the first successful parse. A missing key row returns
				// null without caching, so the sheet is searched again on every read. A cell equal
				// to "x" sets the lord and melee flags; the element name is parsed ignoring case.
				if ( ConfigManager.I.appConfig.useGoogleSheets)
				{
					if ( viewData != null)
					{
						return viewData;
					}

					SheetInterface viewSheet = SheetDataManager.I.ViewDataSheet;
					int id = viewSheet.RowIndexWithValue("key", ItemKey);

					if ( id < 0)
					{
						return null;
					}

					viewData = new UnitViewData();

					viewData.element = (Element)Enum.Parse(typeof(Element), viewSheet.GetValue(id, "element"), true);
					viewData.lord = viewSheet.GetValue(id, "lord") == "x";
					// float.Parse and int.Parse throw on empty or malformed cells.
					viewData.scale = float.Parse(viewSheet.GetValue(id, "scale"), CultureInfo.InvariantCulture);

					viewData.physical = new UnitActionData();
					viewData.physical.vfxDuration = float.Parse(viewSheet.GetValue(id, "physical_duration"), CultureInfo.InvariantCulture);
					viewData.physical.isMelee = viewSheet.GetValue(id, "physical_melee").Equals("x");

					viewData.power1 = new UnitActionData();
					viewData.power1.vfxDuration = float.Parse(viewSheet.GetValue(id, "power1_duration"), CultureInfo.InvariantCulture);
					viewData.power1.isMelee = viewSheet.GetValue(id, "power1_melee").Equals("x");

					viewData.power2 = new UnitActionData();
					viewData.power2.vfxDuration = float.Parse(viewSheet.GetValue(id, "power2_duration"), CultureInfo.InvariantCulture);
					viewData.power2.isMelee = viewSheet.GetValue(id, "power2_melee").Equals("x");

					viewData.title_scale = float.Parse(viewSheet.GetValue(id, "title_scale"), CultureInfo.InvariantCulture);
					viewData.title_dx = int.Parse(viewSheet.GetValue(id, "title_dx"));
					viewData.title_dy = int.Parse(viewSheet.GetValue(id, "title_dy"));
					viewData.focus_dy = int.Parse(viewSheet.GetValue(id, "focus_dy"));

					return viewData;
				}
				else
				{
					return unitConfigData.unitViewData;
				}
			}
		}

		/// <summary>
		/// Level is recomputed from total experience through BattleFormulas after every gain, so
		/// one gain can move several levels at once.
		/// </summary>
		public void AddExperience(int xpGain)
		{
			int oldXP = state.experience;
			int oldLevel = state.level;
			int newXP = oldXP + xpGain;
			state.experience = newXP;
			state.level = BattleFormulas.ExperienceToLevel( newXP );

			Debug.Log( "XP from " + oldXP + " to " + newXP+ "\nLevel from " +oldLevel+ " to " +state.level );
		}

		/// <summary>
		/// Membership is checked by item key, so any team unit with the same key counts, not only
		/// this instance.
		/// </summary>
		public bool IsInPlayerTeam()
		{
			return DataManager.I.teamManager.IsInPlayerTeam( ItemKey );
		}
	}
}
