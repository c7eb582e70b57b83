/*
 * A confirmation modal. On enable it fills its title and message from UISession and wires the
 * accept and reject buttons. Each button closes the latest modal and then fires the session's
 * matching event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIUserConfirmation : MonoBehaviour {
        [Header("Text")]
        public Text titleText;
        public Text messageText;

        [Header("Buttons")]
        public UIButton buttonAccept;
        public UIButton buttonReject;

        void OnEnable() {
            Localization.PlaceTextOnUI(titleText, MonoSingleton<UISession>.I.userConfirmationTitle);
            Localization.PlaceTextOnUI(messageText, MonoSingleton<UISession>.I.userConfirmationMessage);
            // Assignment replaces any earlier handlers, so enabling the modal again does not stack
            // them.
            buttonAccept.onPerformAction = OnAccept;
            buttonReject.onPerformAction = OnReject;
        }

        void OnAccept() {
            // The modal is closed before the event fires. If a handler opened another modal first,
            // CloseLatestModal would close that one instead.
            MonoSingleton<UIManager>.I.CloseLatestModal(false);
            MonoSingleton<UISession>.I.onAccept.Trigger();
        }

        void OnReject() {
            MonoSingleton<UIManager>.I.CloseLatestModal(false);
            MonoSingleton<UISession>.I.onReject.Trigger();
        }
    }
}
