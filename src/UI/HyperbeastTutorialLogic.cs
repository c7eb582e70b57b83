/*
 * Battle tutorial step that starts once the enemy team's remaining health, summed over its units,
 * is at or below a threshold; units at 4 and 5 give 9, which starts it under the default of 10.
 * Entering shows the panel's hyperbeast button, and one press of it ends the step.
 */
using System.Linq;
using RenraVio.Battle;
using RenraVio.Battle.UI;
using UnityEngine;

namespace RenraVio.UI {
    public class HyperbeastTutorialLogic : BattleTutorialLogic {
        UIHyperBeastButton button;
        bool performed;
        public int totRemainingHealth = 10;

        public override bool CheckStartTrigger() {
            return BattleManager.I.EnemyBattleTeam.Units.Sum(x => x.RemainingHealth) <= totRemainingHealth;
        }

        public override void CustomEnterLogic()
        {
            base.CustomEnterLogic();
            // The button is kept so that exit removes the handler from the same instance.
            button = FindObjectOfType<UIBattlePanel>().hyperbeastButton;
            button.gameObject.SetActive(true);
            button.onPerformAction += HandleButtonClick;
        }

        public override void CustomExitLogic()
        {
            base.CustomExitLogic();
            button.onPerformAction -= HandleButtonClick;
        }

        /// <summary>
        /// Reports a press once and then clears the flag.
        /// </summary>
        public override bool CheckEndTrigger()
        {
            var ret = performed;
            if (ret)
                performed = false;
            return ret;
        }

        void HandleButtonClick() {
            performed = true;
        }
    }
}
