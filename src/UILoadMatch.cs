/*
 * Asks the battle flow manager to load a battle each time this object is enabled.
 */
using UnityEngine;

namespace RenraVio {
    public class UILoadMatch : MonoBehaviour {
        void OnEnable() {
            MonoSingleton<Battle.BattleFlowManager>.I.LoadBattle();
        }
    }
}
