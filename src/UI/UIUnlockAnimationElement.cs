/*
 * Shows one unlocked item's name, type and up to two sprites during the unlock animation. When
 * clicked, it asks its unlock screen to skip the current element.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIUnlockAnimationElement : MonoBehaviour, IPointerClickHandler
    {
        #region INSPECTOR VALUES

        public Text textName;
        public Text textType;
        public Image mainImage; // character or card
        public Image sideImage; // powerup for cards

        public UIUnlockScreen uiUnlockScreen; // to skip

        #endregion

        #region IMPLEMENTATION

        public void SetUnlockItemData (UnlockItemData unlockItemData)
        {
            textName.text = unlockItemData.name;
            textType.text = unlockItemData.type;

            mainImage.sprite = unlockItemData.mainSprite;
            sideImage.sprite = unlockItemData.sideSprite;

            // An image without a sprite is disabled rather than drawn empty; an item with no side
            // sprite shows only the main image.
            mainImage.enabled = mainImage.sprite != null;
            sideImage.enabled = sideImage.sprite != null;
        }

        #endregion

        public void OnPointerClick (PointerEventData eventData)
        {
            uiUnlockScreen.SkipCurrentElement ();
        }
    }
}
