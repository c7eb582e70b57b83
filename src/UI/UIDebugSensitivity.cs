/*
 * Lets two input fields edit the scroll rect's scroll sensitivity and the event system's pixel
 * drag threshold while the game runs. Awake fills each field from the live value and then applies
 * the field's text when editing ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RenraVio.UI
{
    public class UIDebugSensitivity : MonoBehaviour
    {
        public InputField ifSensitivity;
        public InputField ifDragThreshold;

        public EventSystem eventSystem;
        public ScrollRect scrollRect;

        private void Awake()
        {
            // The field shows the sensitivity scaled by 100 and HandleSensitivity divides it back,
            // so a sensitivity of 0.25 shows as 25 and typing 25 restores 0.25.
            ifSensitivity.text = (scrollRect.scrollSensitivity * 100).ToString();
            ifSensitivity.onEndEdit.AddListener(HandleSensitivity);

            ifDragThreshold.text = eventSystem.pixelDragThreshold.ToString();
            ifDragThreshold.onEndEdit.AddListener(HandleDragThreshold);
        }

        private void HandleDragThreshold (string v)
        {
            eventSystem.pixelDragThreshold = int.Parse (v);
        }

        private void HandleSensitivity (string v)
        {
            scrollRect.scrollSensitivity = float.Parse (v) / 100;
        }
    }
}
