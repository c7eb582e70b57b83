using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RenraVio.UI
{
	public class UICollectionTabGroup : MonoBehaviour
	{
		public string label;
		public UICollectionList collectionList;
		public UICollectionTabButton tabButtonPrefab;

		//This is an index of the children of the HorizontalLayoutGroup (keep tracking so we can re-arrange)
		//We need this because we currently don't have the ability to have a "disabled" state for a button
		int selectedTab;
		
		List<UICollectionTabButton> tabButtons = new List<UICollectionTabButton>();

		void Awake()
		{
			// One tab is made per label value that has at least one visible item.
			foreach (string value in Singleton<DataManager>.I.collectionManager.GetPossibleValuesOfLabel(label)) {
				// Don't show tabs with no collection items to navigate to
                if (Singleton<DataManager>.I.collectionManager.GetItemsWithLabelValue(label, value).TrueForAll(x => !x.IsVisible))
                {
                    continue;
                }

                //Instantiate header button
				var tabButton = tabButtonPrefab.DuplicateInstance();
				tabButton.transform.SetParent(this.transform);
				tabButton.Initialise(this, value);
				tabButtons.Add(tabButton);
			}
			
			//Deactivate original header button
			tabButtonPrefab.gameObject.SetActive(false);
		}
		
		void OnEnable()
		{
			InitialiseShownContent();
		}
		
		void InitialiseShownContent()
		{
			// Throws if no tab was created; the first tab is marked as selected without
			// refiltering the list.
			SelectValue(tabButtons[0].LabelValue, false);
		}

		/// <summary>
		/// Sibling order sets drawing order: tabs left of the selection go first, then the
		/// right-hand tabs from far to near, then the selection last so it is drawn on top.
		/// </summary>
		public void RearrangeTabs()
		{
			// For example, with 4 tabs and selectedTab 2 the order becomes 0, 1, 3, 2.
			for (int i = 0; i < selectedTab; i++) 
			{
				tabButtons[i].transform.SetAsLastSibling();
			}
			
			for (int i = tabButtons.Count-1; i > selectedTab; i--) 
			{
				tabButtons[i].transform.SetAsLastSibling();
			}
			
			tabButtons[selectedTab].transform.SetAsLastSibling();
		}

		public void SelectValue(string labelValue, bool triggerAction = true)
		{
			HorizontalLayoutGroup horizontalLayoutGroup = GetComponent<HorizontalLayoutGroup>();
			if (horizontalLayoutGroup.enabled)
			{
				// Positions are fixed once before the layout is turned off, so that RearrangeTabs
				// changes only which tab is drawn on top.
				LayoutRebuilder.ForceRebuildLayoutImmediate(horizontalLayoutGroup.GetComponent<RectTransform>());
				horizontalLayoutGroup.enabled = false;
			}

			for (int i = 0; i < tabButtons.Count; i++)
			{
				tabButtons[i].button.interactable = tabButtons[i].LabelValue != labelValue;
				if (!tabButtons[i].button.interactable)
				{
					// If no tab matches labelValue, selectedTab keeps its previous value.
					selectedTab = i;
				}
			}
			
			RearrangeTabs();

			//Reset position
			collectionList.ResetScrollPosition();
			
			if (triggerAction)
			{
				collectionList.ShowItemsOfLabel(label, labelValue);
			}
		}
	}
}
