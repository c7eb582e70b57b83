/*
 * Holds one tutorial step: the rects that place the highlighted area, text box and tip, a
 * localization key, timings and the way the step ends. Start checks, custom end checks and enter
 * and exit hooks go to CustomTutorialLogic components on this object or its children. With no such
 * component found, the start check and the custom end check both pass at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenraVio.UI {
    public class TutorialInstance : MonoBehaviour {
        public RectTransform shownArea;
        public RectTransform textArea;
        public RectTransform tipArea;
        public TutorialTrigger exitTrigger;

        public string localizationKey;

        public bool swipeEnabled;
        /// <summary>
        /// When true, Prepare leaves the input blocker off, so clicks pass through while the step
        /// waits to be shown.
        /// </summary>
        public bool clicksEnabledDuringDelay;
        /// <summary>
        /// Seconds to wait after the start trigger passes. Zero or less skips the wait.
        /// </summary>
        public float startDelay = 1f;
        /// <summary>
        /// Seconds the step stays up when exitTrigger is Timed.
        /// </summary>
        public float duration = 2f;

        public bool CheckStartTrigger() {
            // Only the first active component found decides, whereas the enter and exit hooks run
            // on every active one.
            var customComponent = GetComponentInChildren<CustomTutorialLogic>();
            if(customComponent == null)
                return true;
            return customComponent.CheckStartTrigger();
        }

        public IEnumerator WaitForEndTriggerCO() {
            // An exitTrigger value not handled below ends the coroutine at once.
            switch(exitTrigger) {
                case TutorialTrigger.Timed:
                    yield return new WaitForSeconds(duration);
                    break;
                case TutorialTrigger.ClickAnywhere:
                    // Waits for the primary mouse button to be released anywhere on screen.
                    while(!Input.GetMouseButtonUp(0)) {
                        yield return null;
                    }
                    break;
                case TutorialTrigger.Custom:
                    while(!CheckCustomEndTrigger()) {
                        yield return null;
                    }
                    break;
            }
        }

        bool CheckCustomEndTrigger() {
            var customComponent = GetComponentInChildren<CustomTutorialLogic>();
            if(customComponent == null)
                return true;
            return customComponent.CheckEndTrigger();
        }

        public void CustomEnterLogic() {
            foreach(var logic in GetComponentsInChildren<CustomTutorialLogic>()) {
                logic.CustomEnterLogic();
            }
        }

        public void CustomExitLogic() {
            foreach(var logic in GetComponentsInChildren<CustomTutorialLogic>()) {
                logic.CustomExitLogic();
            }
        }
    }
}
