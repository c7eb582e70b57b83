/*
 * Loads the collection item's sprite into the first child Image and tints it white when unlocked,
 * or lockedColor when locked. The default lockedColor is also white.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UICollectionPortrait : MonoBehaviour {
        public Color lockedColor = Color.white;
        public void SetData(CollectionItem item) {
            bool unlocked = Singleton<DataManager>.I.unlockManager.IsUnlocked(item);
            Image image = GetComponentInChildren<Image>();
            image.sprite = DataLoader.LoadCollectionSprite(item.key);
            image.color = unlocked ? Color.white : lockedColor;
        }
    }
}
