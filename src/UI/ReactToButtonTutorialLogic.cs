/*
 * Tutorial step that ends after its assigned button performs its action: entering subscribes to
 * the button's action event and exiting removes the handler.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class ReactToButtonTutorialLogic : CustomTutorialLogic {
        public UIButton button;

        bool performed;

        public override void CustomEnterLogic()
        {
            base.CustomEnterLogic();
            button.onPerformAction += HandleButtonClick;
        }

        public override void CustomExitLogic()
        {
            base.CustomExitLogic();
            button.onPerformAction -= HandleButtonClick;
        }

        /// <summary>
        /// Consumes the press: reports true once and clears the flag, so one press satisfies only
        /// one check.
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
