/*
 * Builds the manage-team list once in Awake by cloning a template button for each unit the unit
 * manager lists, then on each enable refreshes every card and hides those not meant to be shown.
 * Buttons are kept both in a list, in creation order for iteration and highlighting, and in a
 * dictionary by item key for lookup. GetUnitButton therefore finds a card in constant time, but
 * only for keys that were present when Awake ran, since no cards are added after that.
 */
using System.Collections.Generic;
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIUnitList : MonoBehaviour
    {
        public UIUnitButton collectionItemButtonPrefab;

        List<UIUnitButton> unitButtons = new List<UIUnitButton>();
        Dictionary<string, UIUnitButton> unitButtonsDict = new Dictionary<string, UIUnitButton>();

        public List<UIUnitButton> Buttons => unitButtons;

        private void Awake()
        {
            List<UnitData> allUnits = Singleton<DataManager>.I.unitManager.UnitDatasPlusDummy;
            
            foreach (UnitData unitData in allUnits)
            {
                AddUnitCard(unitData);
            }

            // Lays out the new cards at once, so their positions are set before anything reads
            // them, such as CenterAndShowMenuAt.
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());

            // The template is hidden after cloning so it does not appear as an extra card; each
            // clone was activated on its own.
            collectionItemButtonPrefab.gameObject.SetActive(false);
        }

        private void AddUnitCard(UnitData unitData)
        {
            UIUnitButton uiCollectionItemButton = collectionItemButtonPrefab.DuplicateInstance();
            // Parented under this list, then given unit scale after the reparenting.
            uiCollectionItemButton.transform.SetParent(transform);
            uiCollectionItemButton.transform.localScale = Vector3.one;
            uiCollectionItemButton.gameObject.SetActive(true);
            uiCollectionItemButton.SetPosition(UIUnitButton.UnitPosition.List);
            uiCollectionItemButton.SetUnitData(unitData);
            unitButtons.Add(uiCollectionItemButton);
            // A repeated item key overwrites the dictionary entry, so lookup returns the last card
            // added while both stay in the list.
            unitButtonsDict[unitData.ItemKey] = uiCollectionItemButton;
        }

        void OnEnable()
        {
            foreach (UIUnitButton button in unitButtons)
            {
                // Each card is refreshed and shown first, then hidden again if it fails the filter
                // below.
                button.RefreshState();
                button.gameObject.SetActive(true);

                // In the tutorial only the training unit and three fixed keys stay visible;
                // otherwise the training unit and every locked unit are hidden.
                if (Singleton<DataManager>.I.profileManager.IsTutorial)
                {
                    if (button.Key != MonoSingleton<ConfigManager>.I.appConfig.trainingUnitKey &&
                        button.Key != "Koga" &&
                        button.Key != "Zefyr" &&
                        button.Key != "Karak")
                    {
                        button.gameObject.SetActive(false);
                    }
                }
                else if (button.Key == MonoSingleton<ConfigManager>.I.appConfig.trainingUnitKey || !Singleton<DataManager>.I.unlockManager.IsUnlocked(button.UnitData.Item))
                {
                    button.gameObject.SetActive(false);
                }
            }
        }

        public UIUnitButton GetUnitButton(string itemKey)
        {
            // Throws KeyNotFoundException for a key with no card, unlike UITeam.GetUnitButton,
            // which returns null.
            return unitButtonsDict[itemKey];
        }

        public void HighlightAll(bool choice, CardHighlightType highlightType = CardHighlightType.Selection)
        {
            foreach (UIUnitButton button in unitButtons)
            {
                button.Highlight(choice, highlightType);
            }
        }

        public void RefreshStateAll()
        {
            foreach (UIUnitButton button in unitButtons)
            {
                button.RefreshState();
            }
        }
    }
}
