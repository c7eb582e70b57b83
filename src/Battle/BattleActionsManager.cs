/*
 * Builds a row of debug buttons at Start by cloning a template button once per action and wiring
 * each click to a battle control for the player team, then hides the template.
 */
namespace RenraVio.Battle
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class BattleActionsManager : UnityEngine.MonoBehaviour
    {
        public GameObject buttonPrefabGo;

        private void Start()
        {
            AddAction("Restart", BattleManager.I.RestartBattle);
            AddAction("Pause", BattleManager.I.PauseBattle);
            AddAction("Rotate", RotatePlayerTeam);
            AddAction("Unit Power 0", () =>
            {
                UseUnitPower(0);
            });
            AddAction("Unit Power 1", () =>
            {
                UseUnitPower(1);
            });
            AddAction("Unit Power 2", () =>
            {
                UseUnitPower(2);
            });

            // The template is hidden only after cloning, so the clones stay active.
            buttonPrefabGo.SetActive(false);
        }

        private void AddAction(string text, UnityAction action)
        {
            // Each clone goes under the template's parent, so the buttons sit in the same layout.
            GameObject newButtonGo = Instantiate(buttonPrefabGo, buttonPrefabGo.transform.parent);
            newButtonGo.GetComponent<Button>().onClick.AddListener(action);
            newButtonGo.GetComponentInChildren<Text>().text = text;
        }

        public void RotatePlayerTeam()
        {
            BattleManager.I.PlayerBattleTeam.RotateRequest(RotationDirection.Clockwise);
        }

        /// <summary>
        /// Acts on whatever unit is at the slot right now, so the same button reaches different
        /// units as the team rotates.
        /// </summary>
        public void UseUnitPower(int slotIndex)
        {
            var battleUnit = BattleManager.I.PlayerBattleTeam.GetUnitAtSlot(slotIndex);
            battleUnit.TryRequestAction(BattleActionType.ElementalAttack);
        }
    }
}
