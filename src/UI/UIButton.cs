/*
 * Base for pressable UI buttons. A click on the Unity Button plays the release animation and,
 * after actionDelay or at once in fast debug mode, raises onPerformAction and then calls the
 * subclass's OnTrigger. isPerforming ignores further clicks until that delayed action runs. The
 * pointer handlers play the pressed and normal animations and the button sound, and switch off
 * swipe detection while a button is held. Buttons marked androidBackTriggered also perform their
 * action on the Escape key.
 */
using System;
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public abstract class UIButton : MonoBehaviour,
        IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
        public float actionDelay = 0.1f;
        public bool isEnabled = true;
        public bool autoDisabled;
        public UISound sound;

        [HideInInspector]
        public Button button;
        public bool androidBackTriggered;
        protected Animator animator;

        bool isPressed;
        bool isPerforming;

        public System.Action onPerformAction;

        void Awake() {
            animator = GetComponentInChildren<Animator>();
            button = GetComponentInChildren<Button>();
            button.onClick.AddListener(OnRelease);
            // Buttons marked autoDisabled start disabled and play their disabled animation.
            if (autoDisabled)
                SetEnabled(false);
        }

        /// <summary>
        /// Does nothing when the state is unchanged, unless isShardsButton is set, which replays
        /// the state animation anyway.
        /// </summary>
        public void SetEnabled(bool choice, bool isShardsButton = false) {
            if (isEnabled == choice && !isShardsButton)
                return;
            isEnabled = choice;
            if (!isEnabled) {
                if (animator!=null)
                    animator.Play("Disabled");
            } else {
                if (animator != null)
                    animator.Play("Normal");
            }
        }

        public bool IsPerforming {
            get { return isPerforming; }
        }

        /// <summary>
        /// Disabled buttons shake instead of acting and clear isPerforming at once. Enabled buttons
        /// keep it set until PerformAction runs, so clicks during the delay are dropped.
        /// </summary>
        void OnRelease() {
            if (!button.interactable)
                return;
            if (isPerforming)
                return;
            isPerforming = true;

            if (isEnabled) {
                PlayAnim("Released");
                // A delay under 0.001 seconds in magnitude counts as zero, so 0.0005 performs at
                // once.
                if (ConfigManager.I.appConfig.fastDebugMode || Math.Abs(actionDelay) < 0.001f)
                    PerformAction();
                else
                    this.InvokeMethod(PerformAction, actionDelay);
            } else {
                isPerforming = false;
                PlayAnim("DisabledShake");
            }
        }

        protected void PlayAnim(string animName) {
            if (animator != null)
                animator.Play(animName);
        }

        /// <summary>
        /// Listeners run before OnTrigger, and isPerforming is cleared between the two.
        /// </summary>
        void PerformAction() {
            this.onPerformAction.Trigger();
            isPerforming = false;
            OnTrigger();
        }

        protected abstract void OnTrigger();


        /// <summary>
        /// The sound needs only an interactable button that is not performing, so a button disabled
        /// through isEnabled still plays it.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            isPressed = true;
            // Swipe detection is switched off globally while any button is held, and back on at
            // pointer up.
            SwipeDetector.detectorDisabled = true;
            if (isEnabled && button.interactable)
                PlayAnim("Pressed");

            if (!button.interactable)
                return;
            if (isPerforming)
                return;

            SFXManager.I.PlaySFX(sound);

        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isPressed = false;
            SwipeDetector.detectorDisabled = false;
        
            if (isEnabled && button.interactable)
                PlayAnim("Normal");
        }

        /// <summary>
        /// While the button is held, moving off and back on switches between the normal and pressed
        /// looks.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData) { 
            if (isPressed && isEnabled && button.interactable)
                PlayAnim("Pressed");
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (isPressed && isEnabled && button.interactable)
                PlayAnim("Normal");
        }

        void OnDisable() {
            // Restores unit scale on disable, so the next enable starts at normal size whatever
            // the animation left.
            transform.localScale = Vector3.one;
        }



        void Update() {
            if (!isEnabled)
                return;

            if (!button.interactable)
                return;

            if (isPerforming)
                return;

            var parentMenu = GetComponentInParent<UIMenu>();


            // A button in a non-modal menu ignores the back key while any modal is open; buttons
            // in a modal menu still respond.
            if (!parentMenu.IsModal && UIManager.I != null && UIManager.I.IsAnyModalOpen())
                return;

            // Only marked buttons react, on the frame Escape goes down, and not while the tutorial
            // panel is showing.
            if (!androidBackTriggered)
                return;
            if (!Input.GetKeyDown(KeyCode.Escape))
                return;
            if (TutorialController.I.tutorialPanel.isActiveAndEnabled)
                return;
            // Performs at once, without the release animation, the delay or the isPerforming flag
            // that OnRelease sets.
            PerformAction();
        }

    }
}
