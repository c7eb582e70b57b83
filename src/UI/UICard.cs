/*
 * ColorHelper maps each Element to a fixed tint. UICard fills a collection card either from an
 * owned unit's data or from a bare collection item, and SetData picks the path. Both paths go
 * through SetSharedCollectionItemParts for the portrait, name, icons, top sprite and element
 * colour. SetUnitData then replaces the name and decides whether the level shows. SetCardLocked
 * greys the card out or restores it. SetFull switches between the full and empty faces and sets
 * whether the button can be clicked. The collectionItem field must be set by one of the data
 * setters before RefreshCardColor or SetCardLocked runs.
 */
using System;
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EventKit;

namespace RenraVio.UI
{
    public static class ColorHelper
    {
        /// <summary>
        /// Starts from white and overwrites it with the parsed hex for each listed element, so
        /// Neutral comes out white and NONE grey.
        /// </summary>
        public static Color ElementToColor(Element element)
        {
            Color color = Color.white;

            switch (element)
            {
                case Element.Fire:
                    ColorUtility.TryParseHtmlString("#ff7275", out color);
                    break;
                case Element.Ice:
                    ColorUtility.TryParseHtmlString("#9efffe", out color);
                    break;
                case Element.Wind:
                    ColorUtility.TryParseHtmlString("#64b5ff", out color);
                    break;
                case Element.Rock:
                    ColorUtility.TryParseHtmlString("#ffda75", out color);
                    break;
                case Element.Dark:
                    ColorUtility.TryParseHtmlString("#b284ff", out color);
                    break;
                case Element.Light:
                    ColorUtility.TryParseHtmlString("#d5eaff", out color);
                    break;
                case Element.Neutral:
                    ColorUtility.TryParseHtmlString("#FFFFFF", out color);
                    break;
                case Element.NONE:
                    ColorUtility.TryParseHtmlString("#999999", out color);
                    break;
                default:
                    // An Element value outside the listed cases throws instead of falling back to
                    // white.
                    throw new ArgumentOutOfRangeException("element", element, null);
            }

            return color;
        }
    }
    
    public class UICard : UIButton
    {
        public GameObject fullCardGO;
        public GameObject emptyCardGO;
        
        public Image cardTop;
        public Image cardBackground;
        public Image portraitImage;
        public Image fullIconImage;
        public Image emptyIconImage;
        
        public Text levelText;
        public Text nameText;
        
        // -- Private -- 
        UnitData unitData;
        /// <summary>
        /// Set by SetCollectionItem or SetUnitData; RefreshCardColor and SetCardLocked read it.
        /// </summary>
        CollectionItem collectionItem;
        
        public Sprite withIconCard;
        public Sprite withoutIconCard;
        public Sprite withIconAndLevelCard;
        public Transform animPivotTr;
        
        /// <summary>
        /// Read only inside SetUnitData, so a change takes effect on the next SetUnitData call.
        /// </summary>
        bool _cardLevelVisible = true;
        
        public Action onAction;
        
        public Color lockedPortraitColor = Color.black;
        public Color lockedIconColor = Color.black;
        public bool CardLevelVisible
        {
            get { return _cardLevelVisible; }
            set { _cardLevelVisible = value; }
        }

        /// <summary>
        /// Items the player has unit data for take the unit path, which shows name and level; other
        /// items show only collection data. Both paths end with the full face shown.
        /// </summary>
        public void SetData(CollectionItem item)
        {
            var hasUnitData = Singleton<DataManager>.I.unitManager.HasUnitData(item.key);

            if (hasUnitData)
            {
                SetUnitData(Singleton<DataManager>.I.unitManager.GetPlayerUnitData(item.key));
            }
            else
            {
                SetCollectionItem(item);
            }

            SetFull(true);
        }

        void SetCollectionItem(CollectionItem collectionItem)
        {
            this.collectionItem = collectionItem;
       
            // Items without unit data never show a level.
            levelText.gameObject.SetActive(false);
            
            SetSharedCollectionItemParts(collectionItem);
        }

        void SetSharedCollectionItemParts(CollectionItem collectionItem)
        {
            portraitImage.sprite = DataLoader.LoadCardPortrait(collectionItem.key);
            nameText.text = collectionItem.LocalizedName;

            // The item shows icons when its "with_icon" entry matches "x". The icon sprite is
            // loaded for both faces, but only the full face's icon object is toggled here.
            var containsIcons = collectionItem.Match("with_icon", "x");
            fullIconImage.gameObject.SetActive(containsIcons);
            
            if (containsIcons)
            {
                fullIconImage.sprite = DataLoader.LoadCardIcon(collectionItem.key);
                emptyIconImage.sprite = DataLoader.LoadCardIcon(collectionItem.key);
            }

            // This top sprite may be replaced later by SetUnitData or SetCardLocked.
            cardTop.sprite = (containsIcons) ? withIconCard : withoutIconCard;

            RefreshCardColor();
        }

        public void SetUnitData(UnitData unitData)
        {
            this.unitData = unitData;
            
            // Takes the collection entry from the unit's ItemKey, so the portrait, icons and
            // element colour come from the collection, not the unit.
            collectionItem = Singleton<DataManager>.I.collectionManager.GetItem(unitData.ItemKey);

            levelText.text = unitData.Level.ToString();
            
            SetSharedCollectionItemParts(collectionItem);

            // Must follow the shared parts, which set the collection's localized name; the unit's
            // own name replaces it.
            nameText.text = unitData.Name;

            // The level is hidden for training units, when battles are disabled in the app config,
            // or when CardLevelVisible is false. Only when it shows does the top switch to the
            // level variant.
            var showLevel = !unitData.IsTrainingUnit && !MonoSingleton<ConfigManager>.I.appConfig.disableBattle;

            showLevel = showLevel && CardLevelVisible;
            
            if (showLevel)
            {
                cardTop.sprite = withIconAndLevelCard;
            }

            levelText.gameObject.SetActive(showLevel);
        }

        public void SetCardLocked(bool isLocked)
        {
            if (isLocked)
            {
                var desaturationColor = cardTop.color;
                // The parse overwrites the colour read just above, so the card top always becomes
                // the fixed grey.
                ColorUtility.TryParseHtmlString("#888888", out desaturationColor);
                cardTop.color = desaturationColor;
                
                
                portraitImage.color = lockedPortraitColor;
                fullIconImage.color = lockedIconColor;
                
                // Locked cards use the NONE element background, whatever their real element.
                cardBackground.sprite = DataLoader.LoadCardBackground(Element.NONE);
                
                levelText.gameObject.SetActive(false);
                
                // Resets the top to the variant without a level, undoing withIconAndLevelCard.
                var containsIcons = collectionItem.Match("with_icon", "x");
                if (containsIcons)
                {
                    cardTop.sprite = withIconCard;
                }
                else
                {
                    cardTop.sprite = withoutIconCard;
                }
            }
            else
            {
                // Restores the element tint and background that locking replaced.
                RefreshCardColor();
                portraitImage.color = Color.white;
                fullIconImage.color = Color.white;
                // An owned unit gets its level and level top back.
                if (unitData != null) SetUnitData(unitData);
            }
        }

        void RefreshCardColor()
        {
            // The item's "element" value must be the exact name of an Element member, or
            // Enum.Parse throws.
            var element = (Element) Enum.Parse(typeof(Element), collectionItem.Get("element"));
            
            cardTop.color = ColorHelper.ElementToColor(element);

            cardBackground.sprite = DataLoader.LoadCardBackground(element);
        }
        
        /// <summary>
        /// Affects only the top, background and portrait; icons and texts keep their state.
        /// </summary>
        public void SetCardVisible(bool choice)
        {
            cardTop.gameObject.SetActive(choice);
            cardBackground.gameObject.SetActive(choice);
            portraitImage.gameObject.SetActive(choice);
        }

        protected override void OnTrigger()
        {
            onAction.Trigger();
        }

        public void SetFull(bool choice)
        {
            fullCardGO.SetActive(choice);
            emptyCardGO.SetActive(!choice);

            // The empty face cannot be clicked.
            button.interactable = choice;
        }
    }
}
