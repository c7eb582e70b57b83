/*
 * Runs the registered tutorial steps one at a time, in the order they were registered. Groups
 * register the TutorialInstance objects beneath them, and each one is switched off and queued. A
 * coroutine takes the first queued step and hands it to the panel. It waits for the step's start
 * trigger and optional delay, runs its enter logic and shows the panel. It then waits for the end
 * trigger, runs the exit logic and hides the panel. CurrentInstance is non-null only between
 * taking a step from the queue and hiding the panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class TutorialController : MonoSingleton<TutorialController> {
        public TutorialInstance CurrentInstance { get; private set; }

        public UITutorialPanel tutorialPanel;

        List<TutorialInstance> instances = new List<TutorialInstance>();
        List<TutorialGroup> groups = new List<TutorialGroup>();

        /// <summary>
        /// Notify the tutorial controller that all the tutorial instances are registered.
        /// </summary>
        public void Setup() {
            if(Singleton<DataManager>.I.profileManager.IsTutorial) {
                // Stopping first means a second Setup call cannot leave two loops taking steps
                // from the same list.
                this.StopAllCoroutines();
                StartCoroutine(ShowTutorialCO());
            }
        }

        IEnumerator ShowTutorialCO() {
            // The loop never ends on its own. With an empty queue it waits one frame and checks
            // again, so steps registered later are still picked up.
            while(true) {
                if(instances.Count == 0) {
                    yield return null;
                    continue;
                }
                var instance = instances.First();
                CurrentInstance = instance;
                // The step leaves the queue before it runs, so each registration is shown at most
                // once.
                instances.Remove(instance);

                Debug.Log("Tutorial: preparing " + instance.name);
                tutorialPanel.Prepare(instance);
                while(!instance.CheckStartTrigger()) {
                    yield return null;
                }
                Debug.Log("Tutorial: start delay " + instance.name);
                if(instance.startDelay > 0)
                    yield return new WaitForSeconds(instance.startDelay);

                instance.CustomEnterLogic();
                tutorialPanel.ShowPanel();
                Debug.Log("Tutorial: wait for end " + instance.name);
                // Nested coroutine: the loop resumes only after the instance's end-trigger wait
                // has finished.
                yield return StartCoroutine(instance.WaitForEndTriggerCO());
                Debug.Log("Tutorial: exiting " + instance.name);
                instance.CustomExitLogic();
                CurrentInstance = null;
                tutorialPanel.Hide();
            }
        }

        public void RegisterInstance(TutorialInstance instance) {
            // Queued steps stay inactive until the panel's Prepare switches them on.
            instance.gameObject.SetActive(false);
            instances.Add(instance);
        }

        public void RegisterGroup(TutorialGroup tutorialGroup) {
            groups.Add(tutorialGroup);
            // The true argument includes inactive objects, so instances whose objects the group
            // has just switched off in its OnEnable are still found.
            var instances = tutorialGroup.GetComponentsInChildren<TutorialInstance>(true);
            foreach(var instance in instances) {
                RegisterInstance(instance);
            }
        }

        public void StartIt() {
            StopAllCoroutines();
            // Unlike Setup, this starts the loop without checking IsTutorial. It first shows the
            // panel with a transparent full-width blocker, because PrepareEmpty(false) leaves
            // bgLeft active.
            tutorialPanel.PrepareEmpty(false);
            StartCoroutine(ShowTutorialCO());
        }

        public void ResetIt() {
            foreach(var group in groups) {
                group.ResetIt();
            }
            // After each group's ResetIt clears its registered flag, the group can register again
            // the next time it is enabled or triggered.
            groups.Clear();
            instances.Clear();
            tutorialPanel.gameObject.SetActive(false);
        }
    }
}
