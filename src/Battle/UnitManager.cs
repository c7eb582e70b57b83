using System.Collections.Generic;
using System.Linq;

namespace RenraVio.Battle
{
	/// <summary>
	/// The player's unit data: one per collection item of type "Selmebex", locked ones included
	/// (the lists hide them and the score skips them), plus the training unit named by
	/// AppConfig.trainingUnitKey, kept apart from UnitDatas.
	/// </summary>
	public class UnitManager
	{
		public bool initialised;

		private List<UnitData> unitDatas = new List<UnitData>();
		private UnitData trainingUnitData;

		/// <summary>
		/// Needs the collection loaded; builds the unit data again on every call.
		/// </summary>
		public void Initialise()
		{
			string trainingUnitKey = ConfigManager.I.appConfig.trainingUnitKey;

			unitDatas = new List<UnitData>();
			foreach (CollectionItem item in DataManager.I.collectionManager.GetItemsWithLabelValue("type", "Selmebex"))
			{
				if (item.key != trainingUnitKey)
				{
					unitDatas.Add(new UnitData(item));
				}
			}
			trainingUnitData = new UnitData(DataManager.I.collectionManager.GetItem(trainingUnitKey), true);

			initialised = true;
			RefreshPlayerUnitDatas();
		}

		/// <summary>
		/// Units are matched to the saved unit states by server code; a unit without a state goes
		/// back to the start level.
		/// </summary>
		public void RefreshPlayerUnitDatas()
		{
			GameState.UnitState[] unitStates = DataManager.I.GetGameState().units;
			int startLevel = ConfigManager.I.battleConfig.startLevel;

			foreach (UnitData unitData in unitDatas)
			{
				GameState.UnitState unitState = unitStates.FirstOrDefault(x => x.key == unitData.Item.GetServerCode());
				if (unitState != null)
				{
					unitData.ForceLevel(unitState.Level);
					unitData.ForceExperience(unitState.Experience);
				}
				else
				{
					unitData.ForceLevel(startLevel);
					unitData.ForceExperience(BattleFormulas.LevelToExperience(startLevel));
				}
			}
		}

		/// <summary>
		/// A new list on every read, so callers may filter it without touching the units kept here.
		/// </summary>
		public List<UnitData> UnitDatas
		{
			get { return new List<UnitData>(unitDatas); }
		}

		public List<UnitData> UnitDatasPlusDummy
		{
			get
			{
				List<UnitData> allUnits = UnitDatas;
				allUnits.Add(trainingUnitData);
				return allUnits;
			}
		}

		public bool HasUnitData(string key)
		{
			return GetPlayerUnitData(key) != null;
		}

		/// <summary>
		/// Null when no unit has the key.
		/// </summary>
		public UnitData GetPlayerUnitData(string key)
		{
			return UnitDatasPlusDummy.FirstOrDefault(x => x.ItemKey == key);
		}

		/// <summary>
		/// A fresh unit, apart from the player's, at the given level with that level's experience.
		/// </summary>
		public UnitData GenerateUnit(string unitKey, int level)
		{
			CollectionItem item = DataManager.I.collectionManager.GetItem(unitKey);
			UnitData unitData = new UnitData(item, unitKey == ConfigManager.I.appConfig.trainingUnitKey);
			unitData.ForceLevel(level);
			unitData.ForceExperience(BattleFormulas.LevelToExperience(level));
			return unitData;
		}
	}
}
