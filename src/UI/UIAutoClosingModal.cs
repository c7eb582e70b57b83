/*
 * Any pointer click on this object plays the back-exit sound and closes whichever modal UIManager
 * opened most recently.
 */
using UnityEngine;

namespace RenraVio.UI
{
    public class UIAutoClosingModal : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {
        #region IMPLEMENTATION

        public void OnPointerClick (UnityEngine.EventSystems.PointerEventData eventData)
        {
            SFXManager.I.PlaySFX (UISound.BackExit);
            MonoSingleton<UIManager>.I.CloseLatestModal ();
        }

        #endregion
    }
}
