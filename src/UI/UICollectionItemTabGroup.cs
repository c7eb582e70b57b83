/*
 * Keeps the Info and Combat tab buttons matched to UISession's selected tab type. Init runs once
 * and links each child button back to this group. It is reached through Initialise from
 * UICollectionItemData's Awake, or through OnEnable. SelectValue makes the chosen tab the only
 * non-interactable button and moves it last. It also asks the detail screen to show that tab,
 * unless triggerAction is false.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RenraVio.UI
{
	public class UICollectionItemTabGroup : MonoBehaviour
	{
		List<UICollectionItemTabButton> tabButtons = new List<UICollectionItemTabButton>();
		
		UICollectionItemData collectionItemData;

		void OnEnable()
		{
			InitialiseShownContent();
		}

		bool initialised;

		void Init()
		{
			if(initialised) return;
			initialised = true;

			tabButtons = GetComponentsInChildren<UICollectionItemTabButton>().ToList();
			
			foreach (UICollectionItemTabButton button in tabButtons)
			{
				button.Initialise(this);
			}
		}
		
		public void Initialise(UICollectionItemData collectionItemData)
		{
			this.collectionItemData = collectionItemData;
			Init();
		}
		
		void InitialiseShownContent()
		{
			Init();
			SelectValue(UISession.I.currentSelectedTabType, false);
		}
		
		public void SelectValue(InfoTabType infoTabType, bool triggerAction = true)
		{
			HorizontalLayoutGroup horizontalLayoutGroup = GetComponent<HorizontalLayoutGroup>();
			// The layout is built once and then turned off, so SetAsLastSibling afterwards changes
			// only the draw order, not the button positions.
			if (horizontalLayoutGroup.enabled)
			{
				LayoutRebuilder.ForceRebuildLayoutImmediate(horizontalLayoutGroup.GetComponent<RectTransform>());
				horizontalLayoutGroup.enabled = false;
			}

			foreach (UICollectionItemTabButton uiButton in tabButtons)
			{
				uiButton.button.interactable = uiButton.infoTabType != infoTabType;

				// Move button to the last as child in hierarchy: to place it on top of everything else
				if (!uiButton.button.interactable)
				{
					uiButton.transform.SetAsLastSibling();
				}
			}
			
			if (triggerAction)
			{
				collectionItemData.ShowInfoTab(infoTabType);
			}
		}
	}
}
