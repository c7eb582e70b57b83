/*
 * Turns an unlock key into display data: a localized type and name and the sprites. Keys are split
 * on '_'. Keys containing COLLECTION_HEADER link to a collection item found by its server code,
 * the second segment. Such keys with exactly two segments are the item itself, and longer ones are
 * sub-items. Keys without the header are bonuses named by their second segment.
 */
using System;

namespace RenraVio.UI
{
    public static class UnlockItemsHelper
    {
        /// <summary>
        /// Matched with Contains, so it counts anywhere in the key, not only at the start.
        /// </summary>
        public static string COLLECTION_HEADER = "c_";

        public static UnlockItemData GenerateUnlockItemData(string unlockKey)
        {
            var unlockItemData = new UnlockItemData();
            unlockItemData.unlockKey = unlockKey;

            var unlockDataType = GetDataType(unlockKey);
            unlockItemData.dataType = unlockDataType;

            switch (unlockDataType)
            {
                case UnlockItemData.UnlockItemDataType.Bonus:
                    // The bonus name is the second segment, for example "b_speed" gives "speed".
                    var bonusName = GetBonusName(unlockKey);

                    unlockItemData.type = Localization.GetText("unlock_type_" + bonusName);
                    unlockItemData.name = Localization.GetText("unlock_name_" + bonusName);
                    unlockItemData.mainSprite = DataLoader.LoadUnlockSprite(bonusName, true);

                    break;
                case UnlockItemData.UnlockItemDataType.CollectionItem:
                    
                    var collectionItem = GetItemFromUnlockKey(unlockKey);
                    unlockItemData.linkedCollectionItem = collectionItem;
                    // Lowercased type; picks the side sprite and the hyperbeast case below.
                    var collectionItemClass = collectionItem.Get("type").ToLower();

                    unlockItemData.type = collectionItem.LocalizedType;
                    unlockItemData.name = collectionItem.LocalizedName;
                    unlockItemData.mainSprite = DataLoader.LoadCollectionSprite(collectionItem.key);
                    unlockItemData.sideSprite = DataLoader.LoadUnlockSprite("type_" + collectionItemClass.ToLower(), false);

                    if (collectionItemClass == "hyperbeast")
                    {
                        // Hyperbeast items get a per-item side sprite: key "HyperBeastPowerFire"
                        // gives "type_hyperbeast_fire".
                        unlockItemData.sideSprite = DataLoader.LoadUnlockSprite("type_" + collectionItemClass.ToLower()+"_" + collectionItem.key.ToLower().Replace("hyperbeastpower",string.Empty), false);
                    }

                    if (collectionItem.IsUnknown)
                    {
                        // Unknown items keep their link but have the texts and sprites just set
                        // replaced by the mysterious placeholder.
                        SetAsMysterious(unlockItemData);
                    }

                    break;
                    case UnlockItemData.UnlockItemDataType.SubItem:

                    var linkedItem = GetItemFromUnlockKey(unlockKey);
                    unlockItemData.linkedCollectionItem = linkedItem;


                    var subName = GetSubName(unlockKey);
                    var subType = GetSubType(unlockKey);
                    var subValue = GetSubValue(unlockKey);

                    // A positive fourth-segment value names the unlock as that much experience;
                    // otherwise the localized sub-name is used.
                    if (subValue > 0)
                    {
                        unlockItemData.name = Localization.MergeText(Localization.GetText("UI_stats_xp"), ":", subValue.ToString());
                    }
                    else
                    {
                        unlockItemData.name = Localization.GetText("unlock_name_" + subName);
                    }
                    unlockItemData.type = linkedItem.LocalizedName;
                    unlockItemData.mainSprite = DataLoader.LoadCollectionSprite(linkedItem.key);
                    unlockItemData.sideSprite = DataLoader.LoadUnlockSprite(subName, true);

                    break;
            }

            return unlockItemData;
        }

        static UnlockItemData.UnlockItemDataType GetDataType(string unlockKey)
        {
            var linkedToItem = IsLinkedToItem(unlockKey);
            if (linkedToItem)
            {
                // "c_ab" has two segments and is the item itself; "c_ab_xp" has three and is a
                // sub-item.
                var subCount = unlockKey.Split('_').Length;
                var isBaseItem = subCount == 2;
                if (isBaseItem)
                {
                    return UnlockItemData.UnlockItemDataType.CollectionItem;
                }
            }
            
            // Reached only by linked keys that do not have exactly two segments.
            if (linkedToItem)
            {
                return UnlockItemData.UnlockItemDataType.SubItem;
            }

            return UnlockItemData.UnlockItemDataType.Bonus;
        }

        static string GetBonusName(string unlockKey)
        {
            return unlockKey.Split('_')[1];
        }

        static Int32 GetBonusValue(string unlockKey)
        {
            var split = unlockKey.Split('_');
            if (split.Length<=2)
            {
                return 0;
            }

            // The third segment must be numeric, or Int32.Parse throws.
            return Int32.Parse(split[2]);
        }

        static bool IsLinkedToItem(string unlockKey)
        {
            return unlockKey.Contains(COLLECTION_HEADER);
        }

        static string GetItemKeyFromUnlockKey(string unlockKey)
        {
            var server_code = unlockKey.Split('_')[1];

            // Takes the first collection entry whose "code" label equals the second segment.
            var collectionItem = Singleton<DataManager>.I.collectionManager.GetFirstItemWithLabelValue("code", server_code);
            return collectionItem.key;
        }

        /// <summary>
        /// Strips everything but the sub-name. For "c_ab_xp_50": the value is 50, so "_50" goes,
        /// giving "c_ab_xp"; the header goes, giving "ab_xp"; and if the item's server code is
        /// "ab", "ab_" goes, leaving "xp".
        /// </summary>
        static string GetSubName(string unlockKey)
        {
            var itemName = GetItemFromUnlockKey(unlockKey).GetServerCode();

            if (unlockKey.Contains("value"))
            {
                var ind = unlockKey.IndexOf("value");
                // Cuts from one character before "value", which drops the separator in front of it
                // along with the rest of the key.
                unlockKey = unlockKey.Substring(0,ind-1);
            }

            if (GetSubValue(unlockKey) != 0)
            {
                // Replace removes every occurrence of the underscore and value, not just the last
                // one.
                unlockKey = unlockKey.Replace("_" + GetSubValue(unlockKey), string.Empty);
            }
            return unlockKey.Replace(COLLECTION_HEADER, string.Empty).Replace(itemName + "_", string.Empty);
        }

        static string GetSubType(string unlockKey)
        {
            return GetSubName(unlockKey).Split('_')[0];
        }

        static int GetSubValue(string unlockKey)
        {
            var split = unlockKey.Split('_');
            // Only the fourth segment carries a value; shorter keys give 0, and TryParse also
            // gives 0 for a non-numeric segment.
            if (split.Length<=3)
            {
                return 0;
            }

            var v = split[3];
            int result = 0;
            Int32.TryParse(v, out result);
            return result;
        }

        public static CollectionItem GetItemFromUnlockKey(string unlockKey)
        {
            return Singleton<DataManager>.I.collectionManager.GetItem(GetItemKeyFromUnlockKey(unlockKey));
        }

        /// <summary>
        /// Replaces the texts and main sprite, removes the side sprite and flags the data as
        /// mysterious, while keeping linkedCollectionItem.
        /// </summary>
        static void SetAsMysterious(UnlockItemData unlockItemData)
        {
            unlockItemData.type = Localization.GetText("unlock_type_mysterious");
            unlockItemData.name = Localization.GetText("unlock_name_mysterious");
            unlockItemData.mainSprite = DataLoader.LoadCollectionSprite("mysterious");
            unlockItemData.sideSprite = null;
            unlockItemData.isMysterious = true; 
        }
    }
}
