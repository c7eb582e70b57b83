using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RenraVio.UI
{
    public class UICollectionList : MonoBehaviour {

        public float initialShowDelay = 2f;

        public UICollectionItemCard collectionItemButtonPrefab;
        public UnityEngine.UI.ScrollRect scrollRect;

        List<UICollectionItemCard> buttons = new List<UICollectionItemCard>();

        void Awake()
        {
            // One card is created per visible item at Awake; items that become visible later get
            // no card.
            foreach(var itemData in Singleton<DataManager>.I.collectionManager.Items)
            {
                if (!itemData.IsVisible)
                {
                    continue;
                }

                //Generate button
                var button = collectionItemButtonPrefab.DuplicateInstance();
                button.transform.SetParent(this.transform);
                button.SetKey(itemData.key);
                buttons.Add(button);
                //Add button to list
            }

            //Deactivate original button
            collectionItemButtonPrefab.gameObject.SetActive(false);
			
        }

        public void ShowItemsOfLabel(string label, string value)
        {
            StartCoroutine(ShowItemsOfLabelCO(label, value));
        }

        /// <summary>
        /// Filters cards to those matching label=value, then replays the entrance animation over
        /// all cards after the optional delay.
        /// </summary>
        IEnumerator ShowItemsOfLabelCO(string label, string value, float delay = 0f) {

			foreach (UICollectionItemCard button in buttons) {
				CollectionItem itemData = Singleton<DataManager>.I.collectionManager.GetItem(button.itemKey);

				//Grab requested values 
				bool doShow = itemData.Match(label, value);
				
				//controlla se lo troviamo in Itemdata e mostra solo quelli che ce l'hanno 
				if (!itemData.IsVisible) {
					doShow = false;
				}

                button.gameObject.SetActive(doShow);
			}

			UIAnimEntrance anim = GetComponent<UIAnimEntrance>();
			// Every card, hidden ones too, is handed to the animation; HideAll runs before the
			// wait so the cards do not flash.
			anim.animatedObjects = buttons.ConvertAll<GameObject>( x => x.gameObject ).ToArray();
			anim.HideAll();
			if(delay > 0) yield return new WaitForSeconds(delay);
			anim.Trigger();
		}

        public void ResetScrollPosition()
        {
            //Reset position like this otherwise scroll rect loses all it's scroll bar count (so doesnt just reset to 0, 1 like we need)
            //This is pretty hacky so keep an eye out for any problems.
            scrollRect.normalizedPosition = new Vector2(1, 1);
        }

        void OnEnable()
        {
            ResetScrollPosition();
			foreach(UICollectionItemCard button in buttons) {
                // Cards are refreshed on every enable so lock state and new badges reflect unlocks
                // made elsewhere.
                button.RefreshState();
            }

			// Every opening starts on the Selmebex type with the initial delay, which bypasses the
			// tab group's selection.
			StartCoroutine(ShowItemsOfLabelCO("type", "Selmebex", initialShowDelay));
        }
    }
}
