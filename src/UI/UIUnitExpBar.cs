/*
 * Sets its Image's width to the unit's progress from the experience needed for its current level
 * to that of the next, scaled to maxFillSize. It does nothing for a unit with no data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIUnitExpBar : MonoBehaviour, IUIUnlockable {
        public int maxFillSize = 376;
        public void RefreshItem(string key) {
            if(!Singleton<DataManager>.I.unitManager.HasUnitData(key))
                return;
            var data = Singleton<DataManager>.I.unitManager.GetPlayerUnitData(key);
            var prevLevelPoints = Battle.BattleFormulas.LevelToExperience(data.Level);
            var nextLevelPoints = Battle.BattleFormulas.LevelToExperience(data.Level + 1);
            // InverseLerp clamps to 0..1. For example, thresholds 100 and 200 with 150 experience
            // give 0.5, which is a width of 188 with the default 376.
            FillExperienceBar(Mathf.InverseLerp(prevLevelPoints, nextLevelPoints, data.Experience));
        }

        void FillExperienceBar(float v) {
            var barImage = GetComponent<Image>();
            barImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, v * maxFillSize);
        }
    }

}
