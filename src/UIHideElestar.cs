/*
 * Switches its own GameObject off on enable when the app config disables elestar shards.
 */
using RenraVio;
using UnityEngine;

namespace RenraVio {
    public class UIHideElestar : MonoBehaviour {

        void OnEnable() {
            if(MonoSingleton<ConfigManager>.I.appConfig.disableElestarShards) {
                this.gameObject.SetActive(false);
            }
        }
    }
}
