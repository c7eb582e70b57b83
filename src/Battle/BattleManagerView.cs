/*
 * Drives the battle visuals from BattleManager events. Initialise(BattleManager) subscribes to
 * intro, start and end, picks the arena, and creates one unit view per player unit and then per
 * enemy unit, each in its own scene slot. Team perform events start coroutines that wait for
 * running animations, then apply the rotation to team data or play the hyperbeast sequence, and
 * end by raising the team's onActionEnd. The intro coroutine leads into unit entry, and the end
 * coroutine waits for a delay and a flow flag before showing the win or lose panel.
 * AnyAnimationIsPlaying combines the views' IsActing with the isAnimating flag held during the
 * hyperbeast attack.
 */
using RenraVio.Battle.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RenraVio.Battle
{
    public class BattleManagerView : MonoSingleton<BattleManagerView>
    {
        public IEnumerable<BattleUnitView> AllUnits
        {
            get
            {
                foreach (var view in PlayerUnits) yield return view;
                foreach (var view in EnemyUnits) yield return view;
            }
        }
        public BattleArenaSlot[] Slots => slots;

        public List<BattleUnitView> PlayerUnits = new List<BattleUnitView>();
        public List<BattleUnitView> EnemyUnits = new List<BattleUnitView>();

        public BattleUnitView unitViewPrefab;
        public UIBattlePanel uiBattlePanel;
        public UIHyperBeastAttack uiHyperBeastAttack;
        public UIFocusAttack uiFocusAttack;
        public UISpecialIntro uiSpecialIntro;
        public BattleArena battleArena;

        public GameObject introBattlePanel;
        public GameObject startBattlePanel;
        public GameObject endBattlePanel;
        public Animation winloseAnimator;
        public Animation cameraIntroAnimation;

        public float battleEndPanelDelay = 2;

        bool isAnimating;
        BattleArenaSlot[] slots;
        
        /// <summary>
        /// On singleton setup, shows only the intro panel; the start and end panels are turned on
        /// by their handlers.
        /// </summary>
        protected override void Initialise()
        {
            base.Initialise();

            introBattlePanel.gameObject.SetActive(true);
            startBattlePanel.gameObject.SetActive(false);
            endBattlePanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// One counter i runs across both loops, so with three units a side the player views take
        /// slots[0..2] and the enemy views slots[3..5]. RotationCO and RestoreUnitsSortingOrder
        /// rely on this split, and more units than child slots throws.
        /// </summary>
        public void Initialise(BattleManager battleManager)
        {
            battleManager.onBattleIntro += HandleBattleIntro;
            battleManager.onBattleStart += HandleBattleStart;
            battleManager.onBattleEnd += HandleBattleEnd;
            battleArena.SelectArena(battleManager.EnemyBattleTeam.Data);

            slots = GetComponentsInChildren<BattleArenaSlot>();

            int i = 0;
            foreach (var battleUnit in battleManager.PlayerBattleTeam.Units)
            {
                var unitView = unitViewPrefab.DuplicateInstance();
                unitView.SetUnit(battleUnit, BattlePosition.Left);
                unitView.SetSlot(slots[i++]);
                PlayerUnits.Add(unitView);
            }
            foreach (var battleUnit in battleManager.EnemyBattleTeam.Units)
            {
                var unitView = unitViewPrefab.DuplicateInstance();
                unitView.SetUnit(battleUnit, BattlePosition.Right);
                unitView.SetSlot(slots[i++]);
                EnemyUnits.Add(unitView);
            }

            // Hides the template view once the copies exist.
            unitViewPrefab.gameObject.SetActive(false);

            battleManager.PlayerBattleTeam.onActionPerform += HandleTeamAction;
            battleManager.EnemyBattleTeam.onActionPerform += HandleTeamAction;

            FindObjectOfType<UIBattlePanel>().Initialise(this);
        }

        void HandleBattleIntro()
        {
            StartCoroutine(ShowSpecialIntroCO());
        }

        /// <summary>
        /// The predelay and duration waits apply only when a special intro can play; the intro
        /// panel and Trigger run either way.
        /// </summary>
        IEnumerator ShowSpecialIntroCO()
        {
            if (uiSpecialIntro.CanPerformSpecialintro())
            {
                yield return new WaitForSeconds(uiSpecialIntro.predelay);
            }

            introBattlePanel.gameObject.SetActive(true);
            uiSpecialIntro.Trigger();
            
            if (uiSpecialIntro.CanPerformSpecialintro())
            {
                yield return new WaitForSeconds(uiSpecialIntro.duration);
            }

            cameraIntroAnimation.Play();
            StartCoroutine(EnterUnitsCO());
        }

        /// <summary>
        /// Waits one frame after the camera intro starts before each view enters the battle.
        /// </summary>
        IEnumerator EnterUnitsCO()
        {
            yield return null;

            foreach (var view in AllUnits)
            {
                view.EnterBattle();
            }
        }

        void HandleBattleStart()
        {
            MonoSingleton<BattlePositioner>.I.CreatePivots();
            SFXManager.I.PlaySFX("Attack_hit", 0.6f);
            startBattlePanel.gameObject.SetActive(true);
            uiBattlePanel.HandleBattleStart();
        }

        /// <summary>
        /// Training battles never show the end panel.
        /// </summary>
        void HandleBattleEnd()
        {
            if (BattleManager.I.IsTrainingBattle)
            {
                return;
            }

            StartCoroutine(HandleBattleEndCO());
        }

        /// <summary>
        /// A quit battle shows the panel at once; otherwise it waits battleEndPanelDelay seconds
        /// and then for the flow manager's flag to clear.
        /// </summary>
        IEnumerator HandleBattleEndCO()
        {
            if (DataManager.I.matchManager.LatestMatchResult.quitBattle)
            {
                ShowBattleEndPanel();
            }
            else
            {
                yield return new WaitForSeconds(battleEndPanelDelay);

                while (BattleFlowManager.I.isWaitingBeforeExiting1)
                {
                    yield return null;
                }

                ShowBattleEndPanel();
            }
        }

        void ShowBattleEndPanel()
        {
            var playerWon = DataManager.I.matchManager.LatestMatchResult.playerWon;
            SFXManager.I.PlaySFX(playerWon ? "Battle_Victory" : "Battle_Defeat");
            endBattlePanel.gameObject.SetActive(true);
            winloseAnimator.Play(playerWon ? "RewardEndResultWin" : "RewardEndResultLose");
        }

        /// <summary>
        /// Other action types raise no animation here.
        /// </summary>
        void HandleTeamAction(BattleTeam team, BattleActionType actionType)
        {
            if (actionType == BattleActionType.RotateClockwise || actionType == BattleActionType.RotateCounterClockwise)
            {
                StartCoroutine(RotationCO(team, actionType));
            }

            if (actionType == BattleActionType.HyperBeastAttack)
            {
                StartCoroutine(HyperBeastAttackCO(team));
            }
        }

        /// <summary>
        /// Data rotation happens only after current animations end, so units never move slots
        /// mid-action. sideOffset keeps enemy views on slots 3–5: an enemy view whose unit now sits
        /// in team slot 2 moves to slots[5].
        /// </summary>
        IEnumerator RotationCO(BattleTeam team, BattleActionType actionType)
        {
            RestoreUnitsSortingOrder();

            while (AnyAnimationIsPlaying)
            {
                yield return null;
            }
            
            if (actionType == BattleActionType.RotateClockwise)
            {
                team.Data.RotateClockwise();
            }
            else
            {
                team.Data.RotateCounterClockwise();
            }

            foreach (var view in GetUnitsOfTeam(team))
            {
                var sideOffset = view.Slot.slotIndex > 2 ? 3 : 0;

                var targetSlot = slots[view.BattleUnit.SlotIndex + sideOffset];
                view.RotateToSlot(targetSlot);
            }

            while (AnyAnimationIsPlaying)
            {
                yield return null;
            }

            // Listeners learn that the rotation ended only after every view has reached its new
            // slot.
            team.onActionEnd.Trigger(team, actionType);

            RestoreUnitsSortingOrder();
        }

        /// <summary>
        /// Throws when no view wraps the given unit.
        /// </summary>
        public BattleUnitView GetUnitView(BattleUnit battleUnit)
        {
            return AllUnits.First(x => x.BattleUnit == battleUnit);
        }

        public IEnumerable<BattleUnitView> GetUnitsOfTeam(BattleTeam team)
        {
            return AllUnits.Where(x => x.BattleUnit.BattleTeam == team);
        }

        public bool AnyUnitIsActing => AllUnits.Any(x => x.IsActing);

        public bool AnyAnimationIsPlaying => AnyUnitIsActing || isAnimating;

        /// <summary>
        /// Allowed once per battle, and only if at least one hyperbeast item is usable.
        /// </summary>
        public bool CanPerformHyperBeastAttack()
        {
            if (uiHyperBeastAttack.AlreadyPerformed)
			{
                return false;
            }

            var usableHyperbeasts = GetUsableHyperbeasts();
            var anyUsableHyperbeast = usableHyperbeasts.Any();
            return anyUsableHyperbeast;
        }

        /// <summary>
        /// In the tutorial, or when config forces hyperbeasts unlocked, every hyperbeast item
        /// counts; otherwise an item must be unlocked and not unknown. The Where is lazy, so it is
        /// evaluated again on each enumeration.
        /// </summary>
        public IEnumerable<CollectionItem> GetUsableHyperbeasts()
        {
            var items = DataManager.I.collectionManager.GetItemsWithLabelValue("type", "Hyperbeast");
            var allowedItems = items.Where(i => DataManager.I.profileManager.IsTutorial || MonoSingleton<ConfigManager>.I.battleConfig.forceHyperbeastsUnlocked || (DataManager.I.unlockManager.IsUnlocked(i) && !i.IsUnknown));

            return allowedItems;
        }

        /// <summary>
        /// Clears immortal on every enemy unit, whichever team attacks. isAnimating makes
        /// AnyAnimationIsPlaying true until the sequence ends, so pending rotations wait for it.
        /// </summary>
        IEnumerator HyperBeastAttackCO(BattleTeam team)
        {
            foreach (var unit in MonoSingleton<BattleManager>.I.EnemyBattleTeam.Units)
            {
                unit.immortal = false;
            }

            isAnimating = true;
            uiHyperBeastAttack.gameObject.SetActive(true);

            yield return uiHyperBeastAttack.ShowForTeamCO(team);

            team.onActionEnd.Trigger(team, BattleActionType.HyperBeastAttack);
            isAnimating = false;
        }

		/// <summary>
		/// Sorting order follows the side slot, so slot 4 gets 10 and slot 0 gets 9, matching each
		/// side's slot order.
		/// </summary>
		public void RestoreUnitsSortingOrder()
		{
            foreach (var view in AllUnits)
            {
                var spriteRenderer = view.unitImageGo.GetComponent<SpriteRenderer>();
                spriteRenderer.sortingOrder = view.Slot.SideSlotIndex + 9;
            }
        }
	}
}
