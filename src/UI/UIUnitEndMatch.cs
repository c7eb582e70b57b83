/*
 * One unit's row on the end-of-match screen, showing portrait, name, level and an experience bar.
 * ShowExperienceGainCO fills the bar from the old to the new experience one level at a time and
 * plays a level-up animation at each threshold. Stop cancels that and snaps everything to the
 * final values. The bar's width is the fraction of the current level's range times 246.
 */
using System.Collections;
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIUnitEndMatch : MonoBehaviour, IUnitUI
    {
        UnitData unitData;

        public UIUnitPortrait uiUnitPortrait;
        public Text levelText;

        public Text nameText;
        public Text xpGainText;
        public Animation levelUpAnimation;
        public Image experienceBar;
        /// <summary>
        /// Experience points added to the displayed value per second.
        /// </summary>
        public int expFillSpeed = 5000;

        public void SetUnitData(UnitData unitData)
        {
            this.unitData = unitData;

            RefreshState();
        }

        public string Key
        {
            get { return unitData.ItemKey; }
        }

        public void RefreshState()
        {
            uiUnitPortrait.SetUnitData(unitData);

            nameText.text = unitData.Name;
            levelText.text = unitData.Level.ToString();
        }

        public IEnumerator ShowExperienceGainCO(int previousExperience, int currentExperience, int previousLevel, int currentLevel)
        {
            var gainedExperience = currentExperience - previousExperience;
            xpGainText.text = gainedExperience.ToString();
            levelText.text = previousLevel.ToString();

            SFXManager.I.PlaySFX("UI_Experience", 0.5f);

            // This many level-ups happen, so the loop below covers nLevelsGained + 1 level ranges:
            // going from level 3 to level 5 covers levels 3, 4 and 5.
            var nLevelsGained = currentLevel - previousLevel;

            float tmpExperience = previousExperience;

            for (int iLevelGained = 0; iLevelGained <=nLevelsGained; iLevelGained++)
            {
                int tmpLevel = previousLevel + iLevelGained;
                levelText.text = tmpLevel.ToString();

                // There is no next range at the maximum level, so the bar is shown full and the
                // animation ends without the final fill below.
                if (tmpLevel == MonoSingleton<ConfigManager>.I.battleConfig.maxLevel)
                {
                    FillExperienceBar(1f);
                    yield break;
                }

                var xpForTmpLevel = BattleFormulas.LevelToExperience(tmpLevel);
                var xpForNextTmpLevel = BattleFormulas.LevelToExperience(tmpLevel + 1);
                
                Debug.Log("Covering level "+tmpLevel+" xp min "+ xpForTmpLevel+ " xp max "+ xpForNextTmpLevel+" current xp "+ currentExperience);

                var t = 0f;
                // Stops at the next level's threshold or at the final experience. tmpExperience
                // carries over, so the next level starts where this one stopped.
                while (t<1f && tmpExperience<currentExperience)
                {
                    levelText.text = tmpLevel.ToString();
                    // At the default 5000 and 60 frames per second, that is about 83 points per
                    // frame.
                    tmpExperience+=expFillSpeed*Time.deltaTime;
                    tmpExperience = Mathf.Min(tmpExperience, currentExperience);
                    // InverseLerp clamps to 0..1, so t reaches 1 exactly when the next level's
                    // threshold is crossed.
                    t = Mathf.InverseLerp(xpForTmpLevel, xpForNextTmpLevel, tmpExperience);
                    FillExperienceBar(t);
                    yield return null;
                }

                // Only a crossed threshold counts as a level-up; running out of experience
                // mid-range leaves t below 1.
                if (t>=1)
                {
                    levelUpAnimation.Play();
                    yield return new WaitForSeconds(0.3f);
                    levelText.text = (tmpLevel+1).ToString();
                    
                    SFXManager.I.PlaySFX("UI_Levelup", 0.8f);
                    
                    yield return new WaitForSeconds(0.5f);
                }
            }

            // The final fill is measured within the range of the level the unit reached.
            FillExperienceBar(Mathf.InverseLerp(BattleFormulas.LevelToExperience(currentLevel), BattleFormulas.LevelToExperience(currentLevel + 1), currentExperience));
        }

        void FillExperienceBar(float v)
        {
            experienceBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, v * 246f);
        }

        public void Stop(int currentExperience, int currentLevel)
        {
            // Also ends ShowExperienceGainCO, since UIMatchEnd starts it on this component.
            StopAllCoroutines();
            
            levelText.text = currentLevel.ToString();
            // At the maximum level the bar is full, as the animation shows it.
            FillExperienceBar(currentLevel == MonoSingleton<ConfigManager>.I.battleConfig.maxLevel ? 1f : Mathf.InverseLerp(BattleFormulas.LevelToExperience(currentLevel), BattleFormulas.LevelToExperience(currentLevel + 1), currentExperience));
            
            // Rewinding before stopping puts the level-up animation back at its start.
            levelUpAnimation.Rewind();
            levelUpAnimation.Stop();
        }
    }
}
