/*
 * Displays a team as a row of unit buttons spawned once into child prefab slots, binds each button
 * to the unit in the matching team slot, and refreshes the cards and team level. The buttons are
 * created on the first SetTeam and reused on later calls, so one UITeam can be pointed at
 * different teams.
 */
using System.Collections.Generic;
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio.UI
{
    public class UITeam : MonoBehaviour
    {
        UITeamLevel uiTeamLevel;

        TeamData team;

        List<UIUnitButton> unitButtons = new List<UIUnitButton>();

        bool initialised;

        public void SetTeam(TeamData _team, bool isEnemy)
        {
            if (!initialised)
            {
                Initialise();
            }
            
            team = _team;

            // Needs at least TeamSize spawned buttons; button i shows slot i, and the enemy flag
            // is set before RefreshStateAll reads it.
            for (int i = 0; i < team.TeamSize; i++)
            {
                UnitData unitData = team.GetUnitDataAtSlot(i);
                unitButtons[i].isEnemy = isEnemy;
                unitButtons[i].SetUnitData(unitData);
            }

            RefreshStateAll();
        }

        void Initialise()
        {
            initialised = true;
            // The level widget is only looked up here, so RefreshStateAll must not run before the
            // first SetTeam.
            uiTeamLevel = GetComponentInChildren<UITeamLevel>();
            UIPrefabSlot[] childSlots = GetComponentsInChildren<UIPrefabSlot>();
            foreach (UIPrefabSlot uiPrefabSlot in childSlots)
            {
                UIUnitButton uiUnitButton = uiPrefabSlot.SpawnAndGet<UIUnitButton>();

                unitButtons.Add(uiUnitButton);
            }

            int teamSize = MonoSingleton<ConfigManager>.I.appConfig.teamSize;

            // Only the first teamSize buttons get the team position; any further spawned buttons
            // keep their default position.
            for (int i = 0; i < teamSize; i++)
            {
                unitButtons[i].SetPosition(UIUnitButton.UnitPosition.Team);
            }
        }

        public UIUnitButton GetUnitButton(string itemKey)
        {
            // Returns null when no button holds that key.
            return unitButtons.Find(bt => bt.IsKey(itemKey));
        }

        public IEnumerable<UIUnitButton> Buttons
        {
            get
            {
                // Yields the buttons one by one, so callers can iterate them without getting the
                // list itself.
                foreach (UIUnitButton unitButton in unitButtons)
                {
                    yield return unitButton;
                }
            }
        }

        public void HighlightAll(bool choice)
        {
            foreach (UIUnitButton button in unitButtons)
            {
                button.Highlight(choice);
            }
        }

        public void RefreshStateAll()
        {
            foreach (UIUnitButton button in unitButtons)
            {
                button.RefreshState();
            }

            uiTeamLevel.Refresh(team);
        }
    }
}
