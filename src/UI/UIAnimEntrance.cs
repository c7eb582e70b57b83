/*
 * Plays entrance animations on a list of objects one after another. Each trigger stops any running
 * sequence, sets every active object's Animator to its hidden state, and then plays the entrance
 * state on each active object in turn with a fixed delay between them. Triggering happens on
 * enable when autoTrigger is set, or through a call to Trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenraVio.UI {
    public class UIAnimEntrance : MonoBehaviour {
        public GameObject[] animatedObjects;
        public float delayBetweenAnimations = 0.2f;
        public bool autoTrigger = true;

        void OnEnable() {
            if (autoTrigger)
                Trigger();
        }

        public void Trigger() {
            // Stopping first lets a new trigger restart the sequence cleanly instead of running
            // beside the old one.
            StopAllCoroutines();
            HideAll();
            StartCoroutine(EnableCO());
        }

        IEnumerator EnableCO() {
            foreach (var go in animatedObjects) {
                // Objects inactive in the hierarchy are skipped and add no delay; each active one
                // needs an Animator in itself or its children.
                if (!go.activeInHierarchy)
                    continue;
                var anim = go.GetComponentInChildren<Animator>();
                anim.Play("Entrance");
                yield return new WaitForSeconds(delayBetweenAnimations);
            }
        }

        public void HideAll() {
            foreach (var go in animatedObjects) {
                if (!go.activeInHierarchy)
                    continue;
                var anim = go.GetComponentInChildren<Animator>();
                anim.Play("Hidden");
            }
        }
    }
}
