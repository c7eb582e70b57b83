/*
 * Shows the profile's challenge level as a number over a background sprite chosen per band of ten
 * levels. It can also animate a level-up from the previous level to the current one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIChallengeLevel : MonoBehaviour {
        public Text textUI;
        public Image bgUI;

        public Animation animation;

        int challangeLevel { get { return Singleton<DataManager>.I.GetGameState().profile.challengelevel; } }

        void OnEnable() {
            if(animation != null) {
                // Rewind and then Stop resets any clip that was playing, so the badge starts from
                // its first frame.
                animation.Rewind();
                animation.Stop();
            }
            RefreshIcon(challangeLevel);
        }

        public void AnimateChallangeUp() {
            StartCoroutine(AnimateChallangeUpCO());
        }

        /// <summary>
        /// The profile already holds the raised level, so the animation starts by showing level
        /// minus one.
        /// </summary>
        IEnumerator AnimateChallangeUpCO() {
            RefreshIcon(challangeLevel - 1);
            animation.Play("ChallengeLevelIdle");

            yield return new WaitForSeconds(1);

            // The badge clips play only when the band changes. For example, 9 to 10 maps index 1
            // to index 2, while 10 to 11 stays at index 2 and uses the plain clips.
            var alsoAnimateIcon = GetIconIndex(challangeLevel - 1) != GetIconIndex(challangeLevel);
            RefreshIcon(challangeLevel - 1);

            animation.Play(alsoAnimateIcon ? "ChallengeLevelUpBadgeExit" : "ChallengeLevelUpExit");

            // Waits 1 s after the badge exit clip, or 0.583 s after the plain one, before
            // switching to the new level and its enter clip.
            yield return new WaitForSeconds(alsoAnimateIcon ? 1f : 0.583f);

            RefreshIcon(challangeLevel);
            animation.Play(alsoAnimateIcon ? "ChallengeLevelUpBadgeEnter" : "ChallengeLevelUpEnter");
        }

        void RefreshIcon(int level) {
            int indx = GetIconIndex(level);

            bgUI.sprite = Resources.Load<Sprite>("Textures/Challenge/challenge_" + indx);
            textUI.text = level.ToString();
        }

        int GetIconIndex(int level) {
            // Integer division: levels 0–9 give 1 and 10–19 give 2, which loads
            // "Textures/Challenge/challenge_2".
            return level / 10 + 1;
        }
    }
}
