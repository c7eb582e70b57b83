/*
 * A pop-up menu that opens beside a selected unit button. ShowAt records and highlights the unit,
 * shows the Use or Replace button depending on team membership and where the button sits, and
 * moves the menu next to it. The info button opens the combat info tab for the recorded unit. Hide
 * keeps the selection, while Close clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace RenraVio.UI
{
    public class UIContextualUnitMenu : MonoBehaviour
    {
        UIUnitButton currentlySelectedUnit;

        public GameObject infoButtonGO;
        public GameObject useButtonGO;
        public GameObject replaceButtonGO;

        void Awake()
        {
            infoButtonGO.GetComponentInChildren<UIButton>().onPerformAction += HandleInfoButtonClick;
        }

        void HandleInfoButtonClick()
        {
            // Show Team Info
            MonoSingleton<UISession>.I.SetCurrentSelectedCollectionTabType(InfoTabType.Combat);
            // Uses the unit recorded by ShowAt; after Close this reference is null.
            MonoSingleton<UISession>.I.SetCurrentSelectedItem(currentlySelectedUnit.Key);
            MonoSingleton<UITeamManagement>.I.OnInfoClicked();
        }

        public void ShowAt(UIUnitButton unitButton)
        {
            SFXManager.I.PlaySFX(UISound.ContextualMenu);
            
            currentlySelectedUnit = unitButton;
            currentlySelectedUnit.Highlight(true, CardHighlightType.Selection);

            gameObject.SetActive(true);

            // populate buttons
            var isInPlayerTeam = Singleton<DataManager>.I.teamManager.IsInPlayerTeam(unitButton.Key);
            // Use appears only for units outside the team shown in the list; Replace appears only
            // for team members shown in the team row. Neither shows when the membership and the
            // position disagree.
            useButtonGO.SetActive(!isInPlayerTeam && unitButton.Position == UIUnitButton.UnitPosition.List);
            replaceButtonGO.SetActive(isInPlayerTeam && unitButton.Position == UIUnitButton.UnitPosition.Team);

            // The menu snaps to the button's world position and then moves 230 anchored units to
            // the right for team members, or to the left for others.
            var normal = isInPlayerTeam ? 1 : -1;
            
            transform.position = unitButton.transform.position;
            GetComponent<RectTransform>().anchoredPosition += Vector2.right * normal * 230;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
        
        public void Close()
        {
            currentlySelectedUnit = null;
            gameObject.SetActive(false);
        }

        public UIUnitButton CurrentUnitButton
        {
            get { return currentlySelectedUnit; }
        }
    }
}
