/*
 * Shows this object only when the collection item's array under label contains value. When it
 * does, it toggles unlockedGo by whether the unlock id built from the server code, label and value
 * is unlocked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIArrayItemData : MonoBehaviour,IUIUnlockable {
        public GameObject unlockedGo;
        public string label = "badge";
        public string value = string.Empty;

        public void RefreshItem(string key) {
            var item = Singleton<DataManager>.I.collectionManager.GetItem(key);
            var labels = item.GetArray(label);
            var hasItem = labels.Contains(value);

            gameObject.SetActive(hasItem);
            if(hasItem) {
                // The id has the form "<server code>_<label>_<value>".
                var isUnlocked = Singleton<DataManager>.I.unlockManager.IsUnlocked(item.GetServerCode() + "_" + label + "_" + value);
                unlockedGo.gameObject.SetActive(isUnlocked);
            }
        }
    }
}
