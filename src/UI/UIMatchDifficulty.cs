/*
 * Lets the player step the match difficulty left or right through a wrapping list, stores it in
 * the match manager and shows it as a localized label. OnEnable and every cycle redraw the label
 * from the stored config, and each cycle then fires onDifficultyChange so listeners can react.
 */
using System;
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIMatchDifficulty : MonoBehaviour
    {
        public Text textUI;
        public Action onDifficultyChange;

        readonly MatchDifficulty[] availableDifficulties =
            {MatchDifficulty.Easy, MatchDifficulty.Normal, MatchDifficulty.Hard};

        void OnEnable()
        {
            UpdateDifficulty(Singleton<DataManager>.I.matchManager.MatchConfig.Difficulty);
        }

        public void CycleRight()
        {
            CycleDifficulty(SideDirection.Right);
        }

        public void CycleLeft()
        {
            CycleDifficulty(SideDirection.Left);
        }

        public void CycleDifficulty(SideDirection direction)
        {
            // The enum's integer value is used directly as an index into the three-entry list.
            int newIndex = (int)Singleton<DataManager>.I.matchManager.MatchConfig.Difficulty;

            switch (direction)
            {
                case SideDirection.Left:
                    newIndex--;
                    break;
                
                case SideDirection.Right:
                    newIndex++;
                    break;
            }

            // Wraps at both ends: index 2 stepping right gives 3, which becomes 0; index 0
            // stepping left gives -1, which becomes 2.
            if (newIndex >= availableDifficulties.Length)
                newIndex -= availableDifficulties.Length;

            if (newIndex < 0)
                newIndex += availableDifficulties.Length;

            Singleton<DataManager>.I.matchManager.SetDifficulty((MatchDifficulty)newIndex);
            // The label is drawn from the value read back out of the config rather than from
            // newIndex, so it shows what the manager stored.
            UpdateDifficulty(Singleton<DataManager>.I.matchManager.MatchConfig.Difficulty);

            onDifficultyChange.Trigger();
        }

        void UpdateDifficulty(MatchDifficulty matchDifficulty)
        {
            string difficultyText = Localization.GetText("UI_prematch_difficulty");
            // The lowercased enum name forms the localization key suffix, so each difficulty needs
            // a key ending in its own name.
            string difficultyStr =
                Localization.GetText("UI_prematch_difficulty_" + matchDifficulty.ToString().ToLower());
            
            textUI.text = Localization.MergeText(difficultyText, ":", difficultyStr);
        }
    }
}
