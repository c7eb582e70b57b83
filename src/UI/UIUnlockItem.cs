/*
 * Fills one unlock card from an UnlockItemData: name, type text and side sprite. It also marks the
 * linked collection item as new so badges show it.
 */
using UnityEngine;
using RenraVio.Battle;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIUnlockItem : MonoBehaviour {

        public Text textName;
        public Text textType;
        public Image mainImage;

        private CollectionItem collectionItem;

        public void SetUnlockItemData(UnlockItemData unlockItemData) {
            textName.text = unlockItemData.name;

			// Sub-items that aren't mysterious put the linked item's localized name on a line
			// above their own name, giving for example "Hero", a line break, then "Sword".
			if(unlockItemData.dataType==UnlockItemData.UnlockItemDataType.SubItem
			   && unlockItemData.isMysterious==false) {
				textName.text = unlockItemData.linkedCollectionItem.LocalizedName+"\n"+textName.text;
			}

            //updates side text
            textType.text = unlockItemData.type;
            //updates side image
            mainImage.sprite = unlockItemData.sideSprite;

			if(unlockItemData.dataType==UnlockItemData.UnlockItemDataType.SubItem
			   && unlockItemData.isMysterious==false) {
				mainImage.SetNativeSize();
			}


			if(unlockItemData.linkedCollectionItem != null) {
				// The detail screen clears this flag again once it shows the item unlocked.
				unlockItemData.linkedCollectionItem.isNew = true;
			}
        }
    }
}
