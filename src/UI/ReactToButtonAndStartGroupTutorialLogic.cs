/*
 * Button-driven tutorial step that also triggers another tutorial group as soon as it is entered,
 * after subscribing to its button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class ReactToButtonAndStartGroupTutorialLogic : ReactToButtonTutorialLogic {
        public TutorialGroup groupToStart;

        public override void CustomEnterLogic()
        {
            base.CustomEnterLogic();
            groupToStart.Trigger();
        }
    }
}
