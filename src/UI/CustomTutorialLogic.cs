/*
 * Hooks for one tutorial step: enter and exit do nothing, and both triggers report true at once
 * unless overridden.
 */
using UnityEngine;

namespace RenraVio.UI {
    public abstract class CustomTutorialLogic : MonoBehaviour {
        public virtual void CustomEnterLogic() {
        }

        public virtual void CustomExitLogic() {
        }

        public virtual bool CheckStartTrigger() {
            return true;
        }

        public virtual bool CheckEndTrigger() {
            return true;
        }
    }
}
