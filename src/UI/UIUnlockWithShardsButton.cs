/*
 * Unlocks the selected item with shards after the user confirms. UnlockCO either waits on the
 * unlock manager's server call behind a loading modal or, if skipServerShardsCheck is set, unlocks
 * "c_" plus the server code and takes the cost off locally. On success it saves and starts the
 * detail screen's unlock animation, which refreshes the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
namespace RenraVio.UI
{
	public class UIUnlockWithShardsButton : UIButton, IUIUnlockable
	{
		public UICollectionItemData uiCollectionItemData;
		
		/// <summary>
		/// Set from confirmation until the coroutine ends, so repeated presses can't start a second
		/// unlock.
		/// </summary>
		private bool isAlreadyUnlocking;
		
		protected override void OnTrigger()
		{
			if (isAlreadyUnlocking)
			{
				return;
			}

			UISession.I.ShowUserConfirmation("UI_unlock_confirm_title",
				"UI_unlock_confirm_message",
				OnConfirmUnlock,
				delegate {}
			);
		}

		private void OnConfirmUnlock()
		{
			isAlreadyUnlocking = true;
			// The button is disabled at once, and CheckButtonEnabled works out its state again
			// when the coroutine finishes.
			SetEnabled(false, true);
			StartCoroutine(UnlockCO());
		}
		
		private IEnumerator UnlockCO()
		{
			var item = UISession.I.currentSelectedItem;

			bool unlockSuccess = false;

			if(!ConfigManager.AppConfig.skipServerShardsCheck) {
				var inputData = new UnlockWithShardsInputData
				{
					k = Singleton<DataManager>.I.profileManager.AuthKey,
					code = item.GetServerCode()
				};
				
				var response = new ResponseWrapper<UnlockWithShardsResponseData>();
				
				UIManager.I.ShowMenu(UIMenuType.Loading);
				yield return StartCoroutine(Singleton<DataManager>.I.unlockManager.TryUnlockWithShardsCO(inputData, response));
				UIManager.I.CloseLatestModal();

				unlockSuccess = response.Success();
			} else {
				unlockSuccess = true;

				Singleton<DataManager>.I.unlockManager.UnlockKey("c_" + item.GetServerCode());
				//L'utente non si deve accorgere che abbiamo tolto gli shards dall'account in locale

				Singleton<DataManager>.I.GetGameState().profile.shards -= int.Parse(item.Get("eleshard_cost"));
			}

			if (unlockSuccess)
			{
				// Data is saved only after a successful unlock. A failed server response leaves
				// the save untouched.
				Singleton<DataManager>.I.SavePersistentData();
				uiCollectionItemData.UnlockAnimation();
			}
			
			isAlreadyUnlocking = false;
			
			CheckButtonEnabled();
		}

		public void RefreshItem( string key )
		{
			animator = GetComponentInChildren<Animator>();
			CheckButtonEnabled();
		}
		
		private void CheckButtonEnabled()
		{
			CollectionItem itemData = UISession.I.currentSelectedItem;
			var costText = itemData.Get("eleshard_cost");
			// Enabled only when a cost exists and the shards cover it. With cost 50, 40 shards
			// disables the button and 50 enables it.
			var enabled = !string.IsNullOrEmpty(costText) && !(Singleton<DataManager>.I.GetGameState().profile.shards < int.Parse(costText));
			SetEnabled(enabled, true);
		}
	}
}
