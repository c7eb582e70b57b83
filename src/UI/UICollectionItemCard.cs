/*
 * Shows one collection item as a card in the list, with its lock state and a new-content badge
 * filtered by the item's key. Tapping the card stores the item and tab in UISession, then opens
 * the item detail menu.
 */
using UnityEngine;

namespace RenraVio.UI
{
	public class UICollectionItemCard : MonoBehaviour 
	{
		public string itemKey;


		private UICard uiCard;

		/// <summary>
		/// The handler is attached to the spawned UICard in RefreshState, so taps only work after
		/// SetKey or RefreshState has run.
		/// </summary>
		void OnTrigger()
		{
			//Only allow combat tab to be clicked when battle mode is enabled
			var selectedTabType = ConfigManager.I.appConfig.disableBattle ? InfoTabType.Info : InfoTabType.Combat;

			UISession.I.SetCurrentSelectedCollectionTabType(selectedTabType);
			UISession.I.SetCurrentSelectedItem(itemKey);
			UIManager.I.ShowMenu(UIMenuType.CollectionItem);
		}

		public void SetKey(string key)
		{
			itemKey = key;
			RefreshState();
		}

		public void RefreshState()
		{
			// The card is fetched from the prefab slot on every refresh, and its action is
			// attached again each time.
			uiCard = GetComponentInChildren<UIPrefabSlot>().SpawnAndGet<UICard>();
			uiCard.onAction = OnTrigger;
			CollectionItem itemData = Singleton<DataManager>.I.collectionManager.GetItem(itemKey);
			uiCard.SetData(itemData);
			bool unlocked = Singleton<DataManager>.I.unlockManager.IsUnlocked(itemData);
			uiCard.SetCardLocked(!unlocked);

            //new content bubble atatching
			UINewContent uiNewContent = GetComponentInChildren<UINewContent>(true);
			// Parenting the badge to the card's animated pivot makes it move with the card's
			// animation.
			uiNewContent.transform.SetParent(uiCard.animPivotTr);
			uiNewContent.filterLabel="key";
			uiNewContent.filterValue=itemKey; 
			// OnEnable is run by hand so the badge takes the filter set just above.
			uiNewContent.OnEnable();
		}
	}
}
