/*
 * A modal that shows the session's feedback text on either the correct panel or the error panel.
 * The close button, or any click on this object, closes the latest modal and then triggers the
 * session's feedback-end event 0.4 s later.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIStatusFeedback : MonoBehaviour, IPointerClickHandler {
        [Header("Panels")]
        public GameObject correctPanelGO;
        public GameObject errorPanelGO;

        [Header("Text")]
        public Text correctText;
        public Text errorText;

        [Header("Buttons")]
        public UIButton closeButton;

        void OnEnable() {
            if(MonoSingleton<UISession>.I.IsCorrectFeedback()) {
                SetCorrect(MonoSingleton<UISession>.I.feedbackText);
            } else {
                SetError(MonoSingleton<UISession>.I.feedbackText);
            }
            // Assignment replaces any earlier handler, so enabling the modal again does not stack
            // calls to Close.
            closeButton.onPerformAction = Close;
        }

        public void SetCorrect(string text) {
            // Exactly one of the two panels is left active.
            errorPanelGO.gameObject.SetActive(false);
            correctPanelGO.gameObject.SetActive(true);
            Localization.PlaceTextOnUI(correctText, text);
        }

        public void SetError(string text) {
            errorPanelGO.gameObject.SetActive(true);
            correctPanelGO.gameObject.SetActive(false);
            Localization.PlaceTextOnUI(errorText, text);
        }

        public void OnPointerClick(PointerEventData eventData) {
            Close();
        }

        void Close() {
            MonoSingleton<UIManager>.I.CloseLatestModal(false);
            // End runs 0.4 s after the modal close was requested, through InvokeMethod, not
            // straight away.
            this.InvokeMethod(End, 0.4f);
        }

        void End() {
            MonoSingleton<UISession>.I.onFeedbackEnd.Trigger();
        }
    }
}
