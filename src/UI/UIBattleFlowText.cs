/*
 * Copies the battle flow manager's status text into the first child Text on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIBattleFlowText : MonoBehaviour {
        Text textUI;
        void Awake() {
            // Found once in Awake, so a Text added to the children later is not used.
            textUI = GetComponentInChildren<Text>();
        }
        void Update() {
            textUI.text = MonoSingleton<Battle.BattleFlowManager>.I.StatusText;
        }
    }
}
