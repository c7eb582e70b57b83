/*
 * On each enable, sets the Text on this object to V followed by the configured app version.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIVersion : MonoBehaviour
    {
        #region UNITY CALLS

        private void OnEnable ()
        {
            GetComponent<Text> ().text = "V" + MonoSingleton<ConfigManager>.I.appConfig.appVersion;
        }

        #endregion
    }
}
