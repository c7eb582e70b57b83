/*
 * Battle tutorial step that shows all the battle panel's rotate buttons and ends once either of
 * the first two is pressed. The array found on enter is kept, so exit removes the handlers from
 * the same buttons.
 */
using RenraVio.Battle.UI;
using UnityEngine;

namespace RenraVio.UI {
    public class RotationTutorialLogic : BattleTutorialLogic {
        UIRotateButton[] buttons;
        bool performed;

        public override void CustomEnterLogic()
        {
            base.CustomEnterLogic();
            buttons = FindObjectOfType<UIBattlePanel>().rotateButtons;
            foreach (var rotateButton in buttons) {
                rotateButton.gameObject.SetActive(true);
            }
            // Only the first two buttons are listened to, so the array needs at least two entries;
            // any others are shown but ignored.
            buttons[0].onPerformAction += HandleButtonClick;
            buttons[1].onPerformAction += HandleButtonClick;
        }

        public override void CustomExitLogic()
        {
            base.CustomExitLogic();
            buttons[0].onPerformAction -= HandleButtonClick;
            buttons[1].onPerformAction -= HandleButtonClick;
        }

        /// <summary>
        /// Reports a press once and clears the flag, so each press ends only one check.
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
