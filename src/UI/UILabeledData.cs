/*
 * Fills the first child Text with the item's value under label when the item is unlocked or
 * showEvenIfLocked is set, and with "..." otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UILabeledData : MonoBehaviour, IUIUnlockable {
        public string label;
        public bool showEvenIfLocked;

        public void RefreshItem(string key) {
            var textComponent = GetComponentInChildren<Text>();
            var item = Singleton<DataManager>.I.collectionManager.GetItem(key);
            if(Singleton<DataManager>.I.unlockManager.IsUnlocked(item) || showEvenIfLocked)
                textComponent.text = item.Get(label);
            else
                textComponent.text = "...";
        }
    }
}
