/*
 * Writes the profile's shard count into textUI each time the object is enabled. It does not
 * refresh while the object stays enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UICurrencyData : MonoBehaviour {
        public Text textUI;

        void OnEnable() {
            textUI.text = Singleton<DataManager>.I.GetGameState().profile.shards.ToString();
        }
    }

}
