/*
 * Activates its direct children when any collection item that passes the filter is new, visible
 * and not unknown, and deactivates them otherwise. OnEnable is public so that UIRefreshNewContent
 * can run the check again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio {
    public class UINewContent : MonoBehaviour {
        public string filterLabel = string.Empty;
        public string filterValue = string.Empty;
        public void OnEnable() {
            IEnumerable<CollectionItem> result = Singleton<DataManager>.I.collectionManager.Items;
            // The label "key" compares item keys directly, any other non-empty label goes through
            // Match, and an empty label applies no filter.
            if(filterLabel == "key") {
                result = result.Where(x => x.key == filterValue);
            } else if(!string.IsNullOrEmpty(filterLabel)) {
                result = result.Where(x => x.Match(filterLabel, filterValue));
            }
            // Any stops at the first matching item, so the check ends as soon as one new item is
            // found.
            var hasNews = result.Any(x => x.isNew && x.IsVisible && !x.IsUnknown);
            foreach(Transform child in this.transform) {
                child.gameObject.SetActive(hasNews);
            }
        }
    }
}
