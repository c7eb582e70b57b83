/*
 * Replays an Animation on a loop: first after a start delay, then after a random wait between the
 * min and max delays, skipping playback while no animation is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenraVio.UI {
    public class UIAnimDelay : MonoBehaviour {
        public new Animation animation;
        public float startDelay = 1f;
        public float minDelay = 1f;
        public float maxDelay = 2f;
        void OnEnable() {
            StartCoroutine(PulseCO());
        }
        IEnumerator PulseCO() {
            yield return new WaitForSeconds(startDelay);
            while (true) {
                if (animation!=null)
                    animation.Play();
                // Unity's float Random.Range includes both ends, so the defaults wait between 1
                // and 2 seconds.
                yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
            }
        }
    }
}
