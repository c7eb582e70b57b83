/*
 * On enable, switches off its direct children. Then, once per reset, if autoStart is set and the
 * profile is in tutorial mode, it registers itself with the tutorial controller, which queues
 * every TutorialInstance beneath it.
 */
using UnityEngine;

namespace RenraVio.UI {
    public class TutorialGroup : MonoBehaviour {
        public bool autoStart = true;
        bool isRegistered = false;
        public void ResetIt() {
            isRegistered = false;
        }
        void OnEnable() {
            foreach(Transform child in this.transform) {
                if(child != this.transform)
                    child.gameObject.SetActive(false);
            }
            if(isRegistered)
                return;
            if(autoStart && Singleton<DataManager>.I.profileManager.IsTutorial) {
                Trigger();
            }
        }

        public void Trigger() {
            // The flag is set before SetActive(true). If the object was inactive, activating it
            // runs OnEnable at once, and OnEnable then returns early instead of triggering a
            // second registration.
            isRegistered = true;
            gameObject.SetActive(true);
            MonoSingleton<TutorialController>.I.RegisterGroup(this);
        }
    }
}
