/*
 * Shows the profile score, optionally refreshing it every frame. It can also count up or down from
 * an earlier score to the current one, with a difference label and Animation components.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIScore : MonoBehaviour {
        public Text textUI;
        public Text plusTextUI;
        public bool autoRefresh;

        /// <summary>
        /// Divides the delay between count ticks, so higher values make the count faster.
        /// </summary>
        float risingSpeed = 1f;

        int currentScore { get { return Singleton<DataManager>.I.GetGameState().profile.score; } }

        void OnEnable() {
            textUI.text = currentScore.ToString();
        }

        void Update() {
            if(autoRefresh)
                textUI.text = currentScore.ToString();
        }

        /// <summary>
        /// The caller passes the score from before the change; the target is read from the profile
        /// now.
        /// </summary>
        public void AnimateScoreChange(int previousScore) {
            StartCoroutine(AnimateScoreChangeCO(previousScore, currentScore));
        }

        IEnumerator AnimateScoreChangeCO(int fromValue, int toValue) {
            plusTextUI.text = string.Empty;
            textUI.text = fromValue.ToString();
            // Equal values end at once, with the difference label left empty.
            if(fromValue == toValue) {
                yield break;
            }
            yield return new WaitForSeconds(1f);
            // Shown without a plus sign: a gain reads "5" and a loss reads "-5".
            plusTextUI.text = (toValue - fromValue).ToString();
            gameObject.GetComponent<Animation>().Play();
            textUI.GetComponent<Animation>().Play();

            int valueDirection = (int) Mathf.Sign(toValue - fromValue);

            float risingValue = 0f;
            while(risingValue < Mathf.Abs(toValue - fromValue)) {
                // The step is 1 until risingValue reaches 10 and then 10% of it, so the count
                // speeds up: 0, 1, …, 10, 11, 12.1, 13.31…
                var add = Mathf.Max(1f, 1f * (risingValue / 10f));
                risingValue += add;
                // The cast drops the fraction, so 12.1 shows as fromValue plus 12 steps in the
                // direction of change.
                var shownValue = fromValue + valueDirection * (int) risingValue;

                // Clamped so the last step cannot pass the target.
                if(valueDirection > 0 && shownValue > toValue)
                    shownValue = toValue;
                else if(valueDirection < 0 && shownValue < toValue)
                    shownValue = toValue;
                textUI.text = shownValue.ToString();
                // The delay shrinks as the count rises: 0.2 s at 1 and 0.02 s at 10 with the
                // default speed.
                yield return new WaitForSeconds(0.2f / (risingSpeed * risingValue));
            }
            textUI.text = toValue.ToString();
            textUI.GetComponent<Animation>().Stop();
        }
    }

}
