/*
 * Tooltip that plays Open and Close animations and records itself on UIHintButton as the open
 * tooltip. It adds a UICloseAnywhere, so any mouse release closes it. Repeat opens are ignored for
 * 0.2 seconds, after which it registers as current; closing waits 0.2 seconds for the animation
 * before hiding, or hides at once when inactive.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UITooltip : MonoBehaviour, IOpenable
    {
        private Animator animator;
        private bool opening;
        private void Awake() {
            this.gameObject.AddComponent<UICloseAnywhere>();
            animator = this.GetComponent<Animator>();
        }

        public void Open() {
            if (opening)
                return;
            opening = true;
            gameObject.SetActive(true);
            if (animator == null)
                animator = GetComponent<Animator>();
            animator.Play("Open");
            this.InvokeMethod(StopOpening, .2f);
        }

        void StopOpening() {
            opening = false;
            UIHintButton.currentOpenTooltip = this;
        }

        public void Close() {
            if (gameObject.activeInHierarchy) {
                animator.Play("Close");
                this.InvokeMethod(Hide, 0.2f);
            } else {
                Hide();
            }
        }
        /// <summary>
        /// Disabling by any path goes through Hide, so the current-tooltip reference is cleared.
        /// </summary>
        void OnDisable() {
            Hide();
        }

        public void Hide() {            
            gameObject.SetActive(false);
            UIHintButton.currentOpenTooltip = null;
        }
    }
}
