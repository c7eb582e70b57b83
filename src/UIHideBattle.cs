/*
 * Switches its own GameObject off on enable when the app config disables battle. Nothing here
 * turns it back on.
 */
using RenraVio;
using UnityEngine;

namespace RenraVio {
    public class UIHideBattle : MonoBehaviour {
        void OnEnable() {
            if(MonoSingleton<ConfigManager>.I.appConfig.disableBattle) {
                this.gameObject.SetActive(false);
            }
        }
    }
}
