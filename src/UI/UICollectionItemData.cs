/*
 * Drives the item detail screen for UISession.currentSelectedItem. OnEnable, ShowInfoTab and the
 * end of the unlock animation all lead to RefreshData. RefreshData switches the locked and
 * unlocked panels and picks the Info or Combat tab. It then passes the item key to every
 * IUIUnlockable child and pins the info tab's scroll to the top for 0.2 seconds through Update.
 */
using UnityEngine;
using System.Collections;
using RenraVio.Battle;
using UnityEngine.UI;

namespace RenraVio.UI
{
	public class UICollectionItemData : MonoBehaviour
	{
		public GameObject lockedPanelGO;
		public GameObject unlockedPanelGO;

		public GameObject lockedUnitPanel;
		public GameObject lockedNonUnitPanel;
		public Text shardsCostForUnlockText;

		public GameObject raylightsGO;

		public UICollectionPortrait portrait;
		public GameObject infoTabGO;
		public GameObject combatTabGO;

		/// <summary>
		/// Awake sets this from the battle setting and ShowInfoTab replaces it. RefreshData also
		/// forces Info for any item whose type isn't Selmebex, and the value stays Info afterwards.
		/// </summary>
		InfoTabType infoTabType;

		UICollectionItemTabGroup tabGroup;

		UIRefreshNewContent uiRefreshNewContent;
		
		//Serve perchè il PopulateMesh delle barre degli skills continua ad andare anche se l'oggetto non è attivo
		bool keepUpdatingScrollPosition;

		public Animation unlockAnimation;
		public float afterUnlockRefreshDelay = 1f;

		void Awake()
		{
			var tabGroup = GetComponentInChildren<UICollectionItemTabGroup>(true);
			tabGroup.Initialise(this);

			uiRefreshNewContent = FindObjectOfType<UIRefreshNewContent>();

			//Only allow combat tab to be shown when battle mode is enabled
			infoTabType = ConfigManager.I.appConfig.disableBattle ? InfoTabType.Info : InfoTabType.Combat;
		}

		void OnEnable()
		{
			ShowInfoTab(UISession.I.currentSelectedTabType);
			RefreshData();

		}
		
		public void RefreshData()
		{
			CollectionItem itemData = UISession.I.currentSelectedItem;
			bool unlocked = Singleton<DataManager>.I.unlockManager.IsUnlocked(itemData);
			
			// Viewing an unlocked item clears its isNew flag, then reruns the new-content
			// refresher so its badges update.
			if (unlocked)
			{
				itemData.isNew = false;
				uiRefreshNewContent.OnEnable();
			}

			if(!unlocked)
			{
				// Items flagged "x" for eleshard_enabled get the shard-cost panel, and all other
				// locked items get the generic locked panel.
				var isUnitWithShardsUnlock = itemData.Match("eleshard_enabled", "x");
				lockedUnitPanel.SetActive(isUnitWithShardsUnlock);
				lockedNonUnitPanel.SetActive(!isUnitWithShardsUnlock);
				
				if (isUnitWithShardsUnlock)
				{
					// int.Parse throws if the cost is missing or isn't an integer. Parsing and
					// printing again normalises the text, so "050" shows as "50".
					shardsCostForUnlockText.text = int.Parse(itemData.Get("eleshard_cost")).ToString();
				}
			}

			portrait.SetData(itemData);

			lockedPanelGO.SetActive(!unlocked);
			unlockedPanelGO.SetActive(unlocked);
			raylightsGO.SetActive(unlocked);

			//Future proof: display only Combat tab for selmebex, only info tab for Supers
			if (!itemData.Match("type", "Selmebex")) {
                infoTabType = InfoTabType.Info;
			}
			switch (infoTabType) {
			case InfoTabType.Combat:
				combatTabGO.SetActive(true);
				infoTabGO.SetActive(false);
				break;
			case InfoTabType.Info:
				infoTabGO.SetActive(true);
				combatTabGO.SetActive(false);
				break;
			}

			// Inactive children are included, so sections hidden for an earlier item can switch
			// themselves back on.
			IUIUnlockable[] unlockables = GetComponentsInChildren<IUIUnlockable>(true);
			for (int i = 0; i < unlockables.Length; i++) {
				unlockables[i].RefreshItem(itemData.key);
			}

			keepUpdatingScrollPosition = true;
			// With the 0.2 s delay, Update resets the scroll position every frame for about 12
			// frames at 60 fps.
			this.InvokeMethod(StopUpdatingScrollPosition, .2f);
		}

		public void ShowInfoTab(InfoTabType _tabType)
		{
			infoTabType = _tabType;

			RefreshData();
		}

		public void StopUpdatingScrollPosition()
		{
			keepUpdatingScrollPosition = false;
		}

		void OnDisable()
		{
			StopUpdatingScrollPosition();
		}

		void Update()
		{
			//Necessario perchè il PopulateMesh delle barre degli skills continua ad andare anche se l'oggetto non è attivo
			if(keepUpdatingScrollPosition) {
				// A normalized position of (0, 1) is the top-left of the scroll view.
				infoTabGO.GetComponentInChildren<ScrollRect>(true).normalizedPosition = new Vector2(0, 1);
			}
		}
		
		public void UnlockAnimation()
		{
			StartCoroutine(UnlockAnimationCO());

		}
		
		public IEnumerator UnlockAnimationCO()
		{
			unlockAnimation.Play();
			// The wait lets the unlock animation play before the panels switch to their unlocked
			// state.
			yield return new WaitForSeconds(afterUnlockRefreshDelay);
			RefreshData();
		}
	}
}
