/*
 * Holds team composition for battles. UnitDefinition and TeamDefinition describe a team as
 * serialized sprites with levels. TeamData turns that, or collection-initializer entries, into an
 * ordered list of generated UnitData whose slot order can be rotated and later restored.
 * TeamManager keeps the player's TeamData and rebuilds it from the team codes stored in the saved
 * profile, resolving each code through the collection manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RenraVio.Battle
{
	[Serializable]
	public class UnitDefinition
	{
		public Sprite battleSprite;
		public int level;

		public string Key
		{
			get
			{
				// Derives the key from the sprite name: the part before the first underscore, with
				// its first letter upper-cased and the rest lower-cased, so a sprite named
				// "gREDD_idle" gives "Gredd". The prefix must be at least one character, since
				// Substring(0, 1) needs one.
				string baseName = battleSprite.name.Split( '_' )[0];
				return baseName.Substring( 0, 1 ).ToUpper() + baseName.Substring( 1, baseName.Length - 1 ).ToLower();
			}
		}
	}

	[Serializable]
	public class TeamDefinition
	{
		public UnitDefinition[] unitDefinitions;
	}

	/// <summary>
	/// Implementing IEnumerable together with the public Add(string, int) lets callers build a team
	/// with collection-initializer syntax, as the match generators do.
	/// </summary>
	public class TeamData : IEnumerable
	{
		/// <summary>
		/// Net slot shifts since the last reset: plus one per clockwise turn, minus one per
		/// counter-clockwise turn.
		/// </summary>
		private int rotation;
		private readonly List<UnitData> unitDatas = new List<UnitData>();

		public TeamData()
		{
		}

		public TeamData( TeamDefinition teamDefinition )
		{
			foreach( UnitDefinition unitDefinition in teamDefinition.unitDefinitions )
			{
				Add( unitDefinition.Key, unitDefinition.level );
			}
		}

		public IEnumerable<UnitData> Units
		{
			get
			{
				foreach( UnitData unitData in unitDatas )
				{
					yield return unitData;
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			return unitDatas.GetEnumerator();
		}

		public UnitData GetUnitDataAtSlot( int slotIndex )
		{
			return unitDatas[slotIndex];
		}

		/// <summary>
		/// Returns -1 when the unit is absent; matching here and in IsInTeam(UnitData) compares
		/// references, as UnitData does not override Equals.
		/// </summary>
		public int GetSlotIndex( UnitData unitData )
		{
			return unitDatas.IndexOf( unitData );
		}

		/// <summary>
		/// Read from app config, not from the list, so it can differ from the number of units
		/// actually held.
		/// </summary>
		public int TeamSize { get { return ConfigManager.I.appConfig.teamSize; } }

		public bool IsInTeam( string itemKey )
		{
			return unitDatas.Any( unit => unit.ItemKey == itemKey );
		}

		public bool IsInTeam( UnitData unitData )
		{
			return unitDatas.Contains( unitData );
		}

		/// <summary>
		/// The new unit takes the old one's index, so slot order is kept. If the old unit is not in
		/// the team, an error is logged and nothing changes.
		/// </summary>
		public void ReplaceUnit( UnitData fromUnit, UnitData toUnit )
		{
			if( !IsInTeam( fromUnit ) )
			{
				Debug.LogError( "Trying to replace unit " + fromUnit + " not in the team" );
				return;
			}

			int index = unitDatas.IndexOf( fromUnit );
			unitDatas[index] = toUnit;
		}

		/// <summary>
		/// No membership check; an index outside the list throws.
		/// </summary>
		public void ForceUnit( int slotIndex, UnitData toUnit )
		{
			unitDatas[slotIndex] = toUnit;
		}
		public void ClearTeam()
		{
			unitDatas.Clear();
		}
		public void AddTeamMember( UnitData unitData )
		{
			unitDatas.Add( unitData );
		}

		public int AvgTeamLevel
		{
			get
			{
				float avgLevel = 0;
				foreach( UnitData unitData in unitDatas )
				{
					avgLevel += unitData.Level;
				}

				// The mean is rounded to the nearest integer, e.g. levels 1, 2, 2 give 5 / 3 ≈
				// 1.67, returned as 2.
				avgLevel /= unitDatas.Count;

				return Mathf.RoundToInt( avgLevel );
			}
		}
		public int SumTeamLevel
		{
			get
			{
				int sumLevel = 0;
				foreach( UnitData unitData in unitDatas )
				{
					sumLevel += unitData.Level;
				}
				return sumLevel;
			}
		}

		/// <summary>
		/// Judged by the unit in slot 0 alone; an empty team throws.
		/// </summary>
		public bool IsTrainingTeam { get { return unitDatas[0].IsTrainingUnit; } }

		public void Add( string unitKey, int level )
		{
			UnitData unitData = DataManager.I.unitManager.GenerateUnit( unitKey, level );

			unitDatas.Add( unitData );
		}

		/// <summary>
		/// Undoes every rotation assuming three slots. A rotation of -2 becomes 1 after adding 3,
		/// so one counter-clockwise turn is applied; three turns of a three-unit list are the
		/// identity, which is why only rotation % 3 steps are needed.
		/// </summary>
		public void ResetToInitialRotation()
		{
			// Put the rotation into positive values
			while( rotation < 0 )
			{
				rotation += 3;
			}

			// Now reset rotation
			int times = rotation % 3;
			for( int i = 0; i < times; i++ )
			{
				RotateCounterClockwise();
			}
			rotation = 0;
		}

		/// <summary>
		/// Reversing, moving the first item to the end and reversing back moves the last unit to
		/// the front: [a, b, c] becomes [c, a, b].
		/// </summary>
		public void RotateClockwise()
		{
			unitDatas.Reverse();
			RotateCCInternal();
			unitDatas.Reverse();
			rotation++;
		}

		public void RotateCounterClockwise()
		{
			RotateCCInternal();
			rotation--;
		}

		/// <summary>
		/// Moves the first unit to the end: [a, b, c] becomes [b, c, a]. Throws on an empty team.
		/// </summary>
		void RotateCCInternal()
		{
			UnitData first = unitDatas[0];
			unitDatas.RemoveAt( 0 );
			unitDatas.Add( first );
		}

		public override string ToString()
		{
			return "Lvl " + AvgTeamLevel +" "+ unitDatas.ToJoinedString( '(', ')' );
		}

		public bool IsPlayerTeam { get { return BattleManager.I.PlayerBattleTeam.Data == this; } }

		public bool IsEnemyTeam { get { return BattleManager.I.EnemyBattleTeam.Data == this; } }
	}

	public class TeamManager
	{
		public TeamData PlayerTeam;

		public void Initialise()
		{
			RefreshTeam();
		}

		public bool IsInPlayerTeam(string itemKey)
		{
			return PlayerTeam.IsInTeam( itemKey );
		}

		public void SwitchTeamMember( string fromKey, string toKey )
		{
			UnitData oldUnitData = DataManager.I.unitManager.GetPlayerUnitData( fromKey );
			UnitData newUnitData = DataManager.I.unitManager.GetPlayerUnitData( toKey );
			PlayerTeam.ReplaceUnit( oldUnitData, newUnitData );
		}

		/// <summary>
		/// Reuses the existing TeamData instance, so anything holding a reference sees the rebuilt
		/// list. Codes with no matching collection item are skipped, so the team can end up smaller
		/// than the stored code list.
		/// </summary>
		public void RefreshTeam()
		{
			if (PlayerTeam == null )
			{
				PlayerTeam = new TeamData();
			}
			PlayerTeam.ClearTeam();
			String[] teamCodes = DataManager.I.profileManager.PersistentData.GameState.profile.team;

			foreach( String code in teamCodes )
			{
				CollectionItem collectionItem = DataManager.I.collectionManager.GetFirstItemWithLabelValue("code",code);
				if (collectionItem!=null)
				{
					PlayerTeam.AddTeamMember( DataManager.I.unitManager.GetPlayerUnitData( collectionItem.key ) );
				}

			}
		}


	}
}
