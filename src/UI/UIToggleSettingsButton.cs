using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    /// <summary>
    /// Settings toggle: moves the handle left or right depending on the state.
    /// </summary>
    public class UIToggleSettingsButton : UIToggleButton
    {
        /// <summary>
        /// The handle goes to x = +span when on and -span when off, and keeps its y.
        /// </summary>
        public RectTransform handleRT; // the rt the toggle actually controls for position
        public GameObject fillerPivotGo; // the filler block of color needs to be moved in place due to the pivot (??) of the rect mask
        public int span = 50; // the distance of the handle moving left - right

        protected override void RefreshState ()
        {
            // Example: span 50 gives x = 50 when on and x = -50 when off.
            int dir = isOn ? 1 : -1;

            handleRT.anchoredPosition = new Vector2 (span * dir, handleRT.anchoredPosition.y);
        }

        /// <summary>
        /// Copies the handle's world position to the filler every frame so the filler follows any
        /// movement of the handle.
        /// </summary>
        private void Update ()
        {
            // manual alignment - Update in place!
            fillerPivotGo.transform.position = handleRT.transform.position;
        }
    }
}
