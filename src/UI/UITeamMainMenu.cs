/*
 * Each time it is enabled, binds the player team's units to the portraits in uiUnits by slot
 * index. The uiUnits list comes from the inspector and must hold at least TeamSize entries.
 * Initialise only sets the flag.
 */
using System.Collections.Generic;
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio.UI
{
    public class UITeamMainMenu : MonoBehaviour
    {
        TeamData team;

        bool initialised;

        public List<UIUnitPortrait> uiUnits = new List<UIUnitPortrait>();

        void OnEnable()
        {
            SetTeam(Singleton<DataManager>.I.teamManager.PlayerTeam);
        }

        public void SetTeam(TeamData _team)
        {
            if (!initialised)
            {
                Initialise();
            }

            team = _team;

            for (var i = 0; i < team.TeamSize; i++)
            {
                var unitData = team.GetUnitDataAtSlot(i);
                uiUnits[i].SetUnitData(unitData);
            }

        }

        void Initialise()
        {
            initialised = true;


        }
    }
}
