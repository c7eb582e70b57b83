/*
 * Each time this object is enabled, it starts the tutorial if the profile manager reports
 * IsTutorial.
 */
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UICheckStartTutorial : MonoBehaviour
    {
        #region UNITY CALLS

        /// <summary>
        /// OnEnable rather than Start, so the check runs again every time the object is shown.
        /// </summary>
        private void OnEnable ()
        {
            if (Singleton<DataManager>.I.profileManager.IsTutorial)
            {
                Debug.Log ("Starting auto-tutorial!");
                Singleton<DataManager>.I.profileManager.StartTutorial ();
            }
        }

        #endregion
    }
}
