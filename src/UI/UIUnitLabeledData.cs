/*
 * Shows one stat of a player unit in the first child Text. Most labels show the plain number, but
 * "agility" shows a localized speed word.
 */
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIUnitLabeledData : MonoBehaviour, IUIUnlockable {
        public string label;

        public void RefreshItem(string key) {
            if(!Singleton<DataManager>.I.unitManager.HasUnitData(key))
                return;
            var statsComponent = GetComponentInChildren<Text>();
            var data = Singleton<DataManager>.I.unitManager.GetPlayerUnitData(key);
            if(label == "agility") {
                var agilityOffset = data.GetStat(label);
                var agilityText = string.Empty;
                // Only the exact values 50, 60, 70, 80, 90 and 100 select a key. Any other value
                // leaves agilityText as string.Empty.
                switch(agilityOffset) {
                    case 50: agilityText = "agility_veryslow"; break;
                    case 60: agilityText = "agility_slow"; break;
                    case 70: agilityText = "agility_normal"; break;
                    case 80: agilityText = "agility_fast"; break;
                    case 90: agilityText = "agility_veryfast"; break;
                    case 100: agilityText = "agility_superfast"; break;
                }

                Localization.GetTextUI(statsComponent, agilityText);
            } else {
                // Uses the stat's own ToString, so for example 75 shows as "75".
                statsComponent.text = data.GetStat(label).ToString();
            }
        }
    }
}
