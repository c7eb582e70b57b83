/*
 * Writes the result of the named battle formula, evaluated for the player's unit, into the first
 * child Text. The text is left unchanged when there is no unit data.
 */
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIUnitFormulaData : MonoBehaviour, IUIUnlockable {
        public string formulaName;

        public void RefreshItem(string key) {
            if(!Singleton<DataManager>.I.unitManager.HasUnitData(key))
                return;
            var statsComponent = GetComponentInChildren<Text>();
            var data = Singleton<DataManager>.I.unitManager.GetPlayerUnitData(key);
            statsComponent.text = BattleFormulas.EvaluateFormula(formulaName, data);
        }
    }
}
