/*
 * Uses the same lock rule as the labeled data, but shows localized text for the key prefix + "_" +
 * item key. For example, prefix "desc" with key "fire" gives "desc_fire".
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UILocalizedData : MonoBehaviour, IUIUnlockable {
        public string prefix;
        public bool showEvenIfLocked;

        public void RefreshItem(string key) {
            var textComponent = GetComponentInChildren<Text>();
            var item = Singleton<DataManager>.I.collectionManager.GetItem(key);
            if(Singleton<DataManager>.I.unlockManager.IsUnlocked(item) || showEvenIfLocked)
                Localization.GetTextUI(textComponent, prefix + "_" + item.key);
            else
                textComponent.text = "...";
        }
    }
}
