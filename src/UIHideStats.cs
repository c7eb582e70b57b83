/*
 * Switches its own GameObject off on enable, using the same disableBattle flag that UIHideBattle
 * checks.
 */
using RenraVio;
using UnityEngine;

namespace RenraVio {
    public class UIHideStats : MonoBehaviour {

        void OnEnable() {
            if(MonoSingleton<ConfigManager>.I.appConfig.disableBattle) {
                this.gameObject.SetActive(false);
            }
        }
    }
}
