/*
 * Holds one UIUnitEndMatch per UIPrefabSlot child, spawned on the first SetTeam. SetTeam binds
 * team slot i to UI i and refreshes them all. UIMatchEnd then reaches each row by index through
 * GetUnitUI.
 */
using System.Collections.Generic;
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio.UI
{
    public class UITeamEndMatch : MonoBehaviour
    {
        TeamData team;
        
        bool initialised;

        readonly List<UIUnitEndMatch> uiUnits = new List<UIUnitEndMatch>();
        
        public void SetTeam(TeamData _team)
        {
            if (!initialised)
            {
                // Initialise itself calls SetTeam with the player team. When it returns, this
                // outer call rebinds the rows to the team that was passed in.
                Initialise();
            }

            team = _team;
        
            for (var i = 0; i < team.TeamSize; i++)
            {
                var unitData = team.GetUnitDataAtSlot(i);
                // Needs at least TeamSize spawned slots, or the list index throws.
                uiUnits[i].SetUnitData(unitData);
            }
            
            RefreshStateAll();
        }
        
        void Initialise()
        {
            // Set before the nested SetTeam call, so that call skips Initialise and does not
            // recurse.
            initialised = true;
            
            var slots = GetComponentsInChildren<UIPrefabSlot>();
            
            foreach (var slot in slots)
            {
                var uiUnit = slot.SpawnAndGet<UIUnitEndMatch>();
                uiUnits.Add(uiUnit);
            }
            
            SetTeam(Singleton<DataManager>.I.teamManager.PlayerTeam);
        }

        public void RefreshStateAll()
        {
            foreach (var uiUnit in uiUnits)
            {
                uiUnit.RefreshState();
            }
        }

        public UIUnitEndMatch GetUnitUI(int slotIndex)
        {
            return uiUnits[slotIndex];
        }
    }
}
