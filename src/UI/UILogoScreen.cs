/*
 * On each enable, waits delay seconds (3 by default) and then switches to the splash screen menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenraVio.UI
{
    public class UILogoScreen : MonoBehaviour
    {
        public float delay = 3;
        
        #region UNITY CALLS

        private void OnEnable()
        {
            StartCoroutine(LoadingCO());
        }

        #endregion

        #region IMPLEMENTATION

        private IEnumerator LoadingCO()
        {
            // Disabling the object before the wait ends stops the coroutine, so the switch does
            // not happen.
            yield return new WaitForSeconds(delay);
            MonoSingleton<UIManager>.I.ShowMenu(UIMenuType.SplashScreen);
        }

        #endregion
    }
}
