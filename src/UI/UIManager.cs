/*
 * Switches between full-screen menus found among this object's children and a stack of modal menus
 * over them, raising onChangeMenu on each switch. ShowMenu starts ShowMenuCO, which for some menu
 * types first runs TriggerServerUpdateCO, then either pushes a modal or hides the current menu and
 * shows the new one. menus stays null until InitReferences runs, so show calls need Initialise
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using System.Linq;

using RenraVio.Battle;

namespace RenraVio.UI
{
	public class UIManager : MonoSingleton<UIManager>
	{
		/// <summary>
		/// Modals opened by ShowModal, newest on top; IsModalOpen searches the whole stack, not
		/// just the top.
		/// </summary>
		private Stack<UIMenu> modalMenuStack = new Stack<UIMenu>();

		public UIMenuType              startMenuType;
		/// <summary>
		/// Seconds ShowMenuCO waits between StartHiding and CompleteHiding of the outgoing menu;
		/// zero or less skips the wait.
		/// </summary>
		public float transitionDuration;

		private List<UIMenu> menus;

		private bool     initialised;

		private UIMenu currentMenu;

		public Action<UIMenuType> onChangeMenu;

		public List<UIMenu> Menus { get { return menus; } }

		public void InitReferences()
		{
            // Passing true also collects menus on inactive children, so menus disabled in the
            // scene can still be shown.
            menus = GetComponentsInChildren<UIMenu>(true).ToList();
		}

		protected override void Initialise()
		{
			if (initialised)
			{
				return;
			}
			initialised = true;

			InitReferences();

            menus.ForEach(m => { m.ForceHiding(); } ); //because sometimes they are disabled in the editor
			ShowMenu(startMenuType, false);

			DontDestroyOnLoad(gameObject);
		}

        public void ShowMenu(UIMenuType menuType, bool skipAnimation = false, bool playSFX = false)
        {
            if (menuType == UIMenuType.NONE) return; //shortcut for "no menu to show" callers
            if (playSFX) SFXManager.I.PlaySFX(UISound.Generic);

            StartCoroutine(ShowMenuCO(menuType, skipAnimation));
        }

        public IEnumerator ShowMenuCO(UIMenuType menuType, bool skipAnimation = false)
        {
            // Collection, PreMatch and Settings fetch fresh game status first. PreMatch skips this
            // once right after a battle, clearing the flag; an update clears it too.
            bool mustTriggerUpdate = menuType == UIMenuType.Collection || menuType == UIMenuType.PreMatch || menuType == UIMenuType.Settings;
            if(menuType == UIMenuType.PreMatch && BattleFlowManager.I.JustPlayedOneBattle)
            {
                mustTriggerUpdate = false;
                BattleFlowManager.I.JustPlayedOneBattle = false;
            }

            if(mustTriggerUpdate)
            {
                BattleFlowManager.I.JustPlayedOneBattle = false;
                yield return StartCoroutine(TriggerServerUpdateCO());
            }
            
            // First throws if no child menu has this type, so every requested type must exist
            // among the children.
            UIMenu newMenu = menus.First(menu => menu.Type == menuType);

            if (newMenu.IsModal)
            {
                ShowModal(menuType);
                yield break;
            }

            // Opening a full menu pops only the topmost modal; any below it stay on the stack and
            // on screen.
            CloseLatestModal(false);

            if (skipAnimation)
            {
                currentMenu.ForceHiding();
                currentMenu = menus.First(menu => menu.Type == menuType);
                onChangeMenu.Trigger(menuType);
                currentMenu.StartShowing();

                yield break; //skip co
            }

			// On the first call from Initialise there is no current menu, so the new one is shown
			// without a hide step.
			if (currentMenu != null)
			{
				currentMenu.StartHiding();

				if (transitionDuration > 0)
				{
					yield return new WaitForSeconds(transitionDuration);
				}

				// Deactivates the menu even if HideCO's own 0.3 s wait has not ended, e.g. with
				// transitionDuration 0.1.
				currentMenu.CompleteHiding();
            }
			
			currentMenu = newMenu;
            onChangeMenu.Trigger(menuType);
            yield return StartCoroutine(currentMenu.ShowCO());
        }

        public void ShowModal(UIMenuType menuType)
        {
            UIMenu newMenu = menus.First(menu => menu.Type == menuType);

            modalMenuStack.Push(newMenu);

            newMenu.StartShowing();

            onChangeMenu.Trigger(menuType);
        }

        public void CloseLatestModal(bool forceHidden = false, bool withSound = false)
        {
            if (modalMenuStack.Count > 0)
            {
                UIMenu menu = modalMenuStack.Pop();
                if (withSound) SFXManager.I.PlaySFX(UISound.BackExit);

                if (forceHidden)
                    menu.ForceHiding();
                else
                    menu.StartHiding();
            }
        }

        public void CloseAllModals()
        {
            while (modalMenuStack.Count > 0)
            {
                CloseLatestModal(false);
            }
        }

        public bool IsMenu(UIMenuType menu) { return (menu == currentMenu.Type); }
        public bool IsAnyModalOpen() { return (modalMenuStack.Count > 0); }
        public bool IsModalOpen(UIMenuType menu) { return (modalMenuStack.Any(x => x.Type == menu)); }

        public IEnumerator TriggerServerUpdateCO()
        {
            // The Loading menu is shown through ShowMenu, so its display starts as a separate
            // coroutine rather than finishing before the server calls.
            UIManager.I.ShowMenu(UIMenuType.Loading, false);

            // Registers first when not logged in, so an auth key may exist for the status request
            // below.
            if( ! DataManager.I.profileManager.IsLogged )
            {
                yield return StartCoroutine(DataManager.I.profileManager.LightRegisterCO());
            }

            // With no auth key after that, the status request is skipped and only the final close
            // runs.
            if( ! string.IsNullOrEmpty(DataManager.I.profileManager.AuthKey) )
            {
                var inputData = new ProfileManager.GameStatusInputData();
                inputData.k = DataManager.I.profileManager.AuthKey;
                var response = new ResponseWrapper<ProfileManager.GameStatusResponseData>();

                yield return StartCoroutine(DataManager.I.profileManager.GameStatusCO(inputData, response));

                if(response.Success())
                {
                    Debug.Log("Updates game status: " + DataManager.I.GetGameState().ToString());
                }
                else
                {
                    Debug.LogError("Could not get updated status from the server");
                }
            }

            // Force-hides whatever modal is topmost at this point, without the hide animation.
            UIManager.I.CloseLatestModal(forceHidden: true);
        }
    }
}
