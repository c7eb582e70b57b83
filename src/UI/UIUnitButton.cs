/*
 * A unit card button used in team rows and in the manage-team list. It holds a unit and a
 * position, spawns its card on each refresh, and sends clicks to the manage-team screen while it
 * is open and to the pre-match screen when one exists, after a cooldown check. RefreshState sets
 * the card's level visibility, lock, visibility and full state from the enemy flag, unlock status
 * and team membership.
 */
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIUnitButton : UIButton, IUnitUI
    {
        public enum UnitPosition
        {
            Team,
            List
        }

        UnitData unitData;
        UnitPosition position;

        public Image highlightBorder;
        public Animation highlightBorderAnimation;
        public bool isEnemy;

        /// <summary>
        /// Clicks within 0.2 s of an accepted click are ignored; disabling also resets the
        /// cooldown, so a button shown again starts fresh.
        /// </summary>
        private float cooldown = .2f;
        private bool onCooldown;

        public UnitPosition Position => position;

        UICard uiCard;

        protected override void OnTrigger()
        {
            if (onCooldown)
                return;

            onCooldown = true;
            this.InvokeMethod(ResetCooldown, cooldown);

            // Both handlers may get one click; UIPreMatch ignores it while manage-team is open, so
            // only one of them acts.
            if (MonoSingleton<UITeamManagement>.I != null && MonoSingleton<UITeamManagement>.I.IsOpen)
            {
                MonoSingleton<UITeamManagement>.I.OnUnitSelected(position, unitData.ItemKey);
            }

            if (MonoSingleton<UIPreMatch>.I != null)
            {
                MonoSingleton<UIPreMatch>.I.OnUnitSelected(position, unitData.ItemKey);
            }
        }

        public void ResetCooldown()
        {
            onCooldown = false;
        }

        private void OnDisable()
        {
            ResetCooldown();
        }

        public void SetUnitData(UnitData unitData)
        {
            this.unitData = unitData;
        }

        public void SetPosition(UnitPosition _position)
        {
            position = _position;
        }

        public string Key => unitData.ItemKey;
        public UnitData UnitData => unitData;

        public bool IsKey(string _itemKey)
        {
            return unitData.ItemKey == _itemKey;
        }

        public UICard Card => uiCard;

        public void RefreshState()
        {
            // The card is fetched through SpawnAndGet on every refresh, and its action is bound to
            // this button's OnTrigger so clicks on the card go through the cooldown.
            uiCard = GetComponentInChildren<UIPrefabSlot>().SpawnAndGet<UICard>();
            uiCard.onAction = OnTrigger;
            // Enemy cards show their level only in Challenge matches.
            uiCard.CardLevelVisible = !isEnemy || Singleton<DataManager>.I.matchManager.MatchConfig.MatchType == MatchType.Challenge;
            uiCard.SetUnitData(unitData);

            CollectionItem collectionItem = Singleton<DataManager>.I.collectionManager.GetItem(unitData.ItemKey);

            // Lock state applies only to player units that are not training units; locked list
            // cards are hidden, while locked team cards stay visible but locked.
            if (!isEnemy && !unitData.IsTrainingUnit)
            {
                bool unlocked =
                    Singleton<DataManager>.I.unlockManager.IsUnlocked(collectionItem);

                if (position == UnitPosition.List)
                {
                    uiCard.SetCardVisible(unlocked);
                }

                uiCard.SetCardLocked(!unlocked);
            }

            Highlight(false, CardHighlightType.Selection);

            switch (position)
            {
                case UnitPosition.Team:
                    uiCard.SetFull(true);
                    break;
                case UnitPosition.List:
                    // In the list, a unit already in the player team is shown as not full.
                    uiCard.SetFull(!Singleton<DataManager>.I.teamManager.IsInPlayerTeam(unitData.ItemKey));
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public void Highlight(bool choice, CardHighlightType highlightType = CardHighlightType.Selection)
        {
            highlightBorder.enabled = choice;
            if (choice)
            {
                // The clip name is the highlight type's name followed by CardHighlight, so Glow
                // plays GlowCardHighlight.
                highlightBorderAnimation.Play(highlightType + "CardHighlight");
            }
        }
    }
}
