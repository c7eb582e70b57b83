/*
 * Runs the manage-team screen as a small state machine over clicks on team cards and list cards. A
 * first click opens a contextual menu; its Use and Replace buttons move into states where the next
 * click on a team or list card changes the player team, after which everything returns to Idle.
 * Opening and closing play enter and exit animations, and clicks that arrive during them are
 * queued by a coroutine until isMoving clears. Picking a list card first auto-scrolls the list
 * toward it, and the menu appears when scrolling ends.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using RenraVio.Battle;

namespace RenraVio.UI
{
    public class UITeamManagement : MonoSingleton<UITeamManagement>
    {
        /// <summary>
        /// In UnitSelectedForUse the menu's card is placed into the next clicked team slot; in
        /// TeammateSelectedForReplace the menu's card is swapped with the next team card or
        /// replaced by the next list card.
        /// </summary>
        enum TeamManagementState
        {
            Idle,
            ContextualMenuOpen,
            UnitSelectedForUse,
            TeammateSelectedForReplace
        }

        public UIUnitList unitList;
        public Scrollbar unitListScrollbar;
        public UITeam playerTeam;
        public UIContextualUnitMenu contextualUnitMenu;
        public UIButton useButton;
        public UIButton replaceButton;
        public UIButton closeButton;

        /// <summary>
        /// Hides the inherited animation member; it is fetched in Initialise.
        /// </summary>
        new Animation animation;
        TeamManagementState teamManagementState;
        UIPreMatch uiPreMatch;
        /// <summary>
        /// Set from the close click until Hide runs 0.5 s later; a unit click in that window
        /// reopens the screen.
        /// </summary>
        bool isClosing;
        /// <summary>
        /// True while the enter or exit animation plays; clicks that arrive then are queued rather
        /// than handled.
        /// </summary>
        bool isMoving;

        /// <summary>
        /// Set for 0.2 s after any action, so the auto-close that fires on mouse release does not
        /// undo that action.
        /// </summary>
        bool justActed;

        public ScrollRect scrollRect;
        public RectTransform maskTransform;
        public float autoScrollSpeed;
        /// <summary>
        /// Keeps the scrollbar listener from resetting to Idle while this code itself moves the
        /// list.
        /// </summary>
        bool isAutoScrolling;

        Coroutine autoScrollCO;

        protected override void Initialise()
        {
            base.Initialise();

            // A scroll returns the screen to Idle, except during auto-scroll, while a replacement
            // is pending, or when the scrollbar handle covers 0.95 or more of the track.
            unitListScrollbar.onValueChanged.AddListener(v =>
            {
                if (!isAutoScrolling && teamManagementState != TeamManagementState.TeammateSelectedForReplace)
                {
                    if (unitListScrollbar.size >= .95f)
                        return;
                    
                    ResetToIdle();
                }
            });
            uiPreMatch = FindObjectOfType<UIPreMatch>();
            useButton.onPerformAction += OnUseUnitClicked;
            replaceButton.onPerformAction += OnReplaceUnitClicked;
            closeButton.onPerformAction += OnCloseClicked;

            animation = GetComponent<Animation>();
            UIMenu uiMenu = GetComponent<UIMenu>();
            // Show runs every time the menu appears, so state for each opening is reset there
            // rather than here.
            uiMenu.onAppear += Show;
        }

        /// <summary>
        /// Stays true through the exit animation, since nothing here deactivates the object before
        /// Hide.
        /// </summary>
        public bool IsOpen => gameObject.activeInHierarchy;

        void StopMoving()
        {
            isMoving = false;
        }

        /// <summary>
        /// Restores the pre-match info at once, then schedules Hide after the 0.5 s exit animation;
        /// isMoving and isClosing stay set until then.
        /// </summary>
        public void OnCloseClicked()
        {
            ResetToIdle();
            uiPreMatch.SetPreMatchInfoVisible(true);
            animation.Play("ManageTeamExit");

            isMoving = true;
            isClosing = true;
            this.InvokeMethod(Hide, .5f);
        }

        public void OnUseUnitClicked()
        {
            // Marks an action, so the auto-close scheduled by this same mouse release leaves the
            // new state alone.
            PerformAction();
            
            teamManagementState = TeamManagementState.UnitSelectedForUse;
            contextualUnitMenu.Hide();

            // Glow marks the menu's card and every team slot as targets.
            contextualUnitMenu.CurrentUnitButton.Highlight(true, CardHighlightType.Glow);

            foreach (UIUnitButton button in playerTeam.Buttons)
            {
                button.Highlight(true, CardHighlightType.Glow);
            }
        }

        public void OnReplaceUnitClicked()
        {
            PerformAction();

            teamManagementState = TeamManagementState.TeammateSelectedForReplace;
            contextualUnitMenu.Hide();

            contextualUnitMenu.CurrentUnitButton.Highlight(true, CardHighlightType.Glow);

            foreach (UIUnitButton button in playerTeam.Buttons)
            {
                button.Highlight(true, CardHighlightType.Glow);
            }

            // List units already in the team are skipped, since only a list unit outside the team
            // can take a teammate's slot; team cards stay highlighted for swapping.
            foreach (UIUnitButton button in unitList.Buttons)
            {
                if (button.UnitData.IsInPlayerTeam())
                {
                    continue;
                }
                
                button.Highlight(true, CardHighlightType.Glow);
            }
        }

        public void OnInfoClicked()
        {
            // ResetToIdle closes the menu before the collection item screen opens.
            PerformAction();
            ResetToIdle();
            MonoSingleton<UIManager>.I.ShowMenu(UIMenuType.CollectionItem, playSFX: false);
        }

        public void OnUnitSelected(UIUnitButton.UnitPosition position, string itemKey)
        {
            // A click during the close window cancels closing: Show reopens the screen, and the
            // click is replayed once the enter animation ends.
            if (isClosing)
            {
                Show();

                OnUnitSelected_WaitForOpen(position, itemKey);
                return;
            }

            if (isMoving)
            {
                OnUnitSelected_WaitForOpen(position, itemKey);
                return;
            }

            // Any click handled past this point counts as an action, which cancels the auto-close
            // scheduled by its own mouse release.
            PerformAction();

            UIUnitButton selectedUnitButton = null;

            switch (position)
            {
                case UIUnitButton.UnitPosition.Team:
                    // An unknown key gives null from the team lookup, while the list lookup throws
                    // KeyNotFoundException.
                    selectedUnitButton = playerTeam.GetUnitButton(itemKey);
                    break;
                case UIUnitButton.UnitPosition.List:
                    selectedUnitButton = unitList.GetUnitButton(itemKey);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(position), position, null);
            }

            // Team membership is read before any swap changes it.
            bool isInPlayerTeam = selectedUnitButton.UnitData.IsInPlayerTeam();

            switch (teamManagementState)
            {
                case TeamManagementState.Idle:
                    switch (position)
                    {
                        case UIUnitButton.UnitPosition.Team:
                            contextualUnitMenu.ShowAt(selectedUnitButton);
                            teamManagementState = TeamManagementState.ContextualMenuOpen;
                            break;
                        case UIUnitButton.UnitPosition.List:
                            // List cards already in the team do not open the menu.
                            if (isInPlayerTeam)
                            {
                                return;
                            }

                            CenterAndShowMenuAt(selectedUnitButton);
                            
                            teamManagementState = TeamManagementState.ContextualMenuOpen;
                            break;
                    }

                    break;
                case TeamManagementState.ContextualMenuOpen:
                    switch (position)
                    {
                        case UIUnitButton.UnitPosition.Team:
                            // Clicking the card whose menu is open closes it; clicking another
                            // team card moves the menu there.
                            if (selectedUnitButton == contextualUnitMenu.CurrentUnitButton)
                            {
                                ResetToIdle();
                                SFXManager.I.PlaySFX(UISound.BackExit);
                            }
                            else
                            {
                                ResetToIdle();
                                contextualUnitMenu.ShowAt(selectedUnitButton);
                                teamManagementState = TeamManagementState.ContextualMenuOpen;
                            }

                            break;
                        case UIUnitButton.UnitPosition.List:
                            if (selectedUnitButton == contextualUnitMenu.CurrentUnitButton)
                            {
                                ResetToIdle();
                                SFXManager.I.PlaySFX(UISound.BackExit);
                            }
                            else
                            {
                                // Clicking a list card that is already in the team only closes the
                                // menu.
                                if (isInPlayerTeam)
                                {
                                    ResetToIdle();
                                    SFXManager.I.PlaySFX(UISound.BackExit);
                                    return;
                                }
                                
                                ResetToIdle();

                                CenterAndShowMenuAt(selectedUnitButton);

                                teamManagementState = TeamManagementState.ContextualMenuOpen;
                            }

                            break;
                    }

                    break;
                case TeamManagementState.UnitSelectedForUse:
                    switch (position)
                    {
                        case UIUnitButton.UnitPosition.Team:
                            SFXManager.I.PlaySFX(UISound.Confirm);
                            // Here the clicked team card is the slot and the menu's card is the
                            // list unit placed into it.
                            SelectTeamMemberFromList(selectedUnitButton, contextualUnitMenu.CurrentUnitButton);
                            ResetToIdle();
                            break;
                        case UIUnitButton.UnitPosition.List:
                            SFXManager.I.PlaySFX(UISound.BackExit);
                            ResetToIdle();
                            break;
                    }

                    break;
                case TeamManagementState.TeammateSelectedForReplace:
                    switch (position)
                    {
                        case UIUnitButton.UnitPosition.Team:
                            SFXManager.I.PlaySFX(UISound.Confirm);
                            // Swaps the two team cards; picking the menu's own card leaves it
                            // where it is.
                            SwitchTeamMembers(selectedUnitButton, contextualUnitMenu.CurrentUnitButton);
                            ResetToIdle();
                            break;
                        case UIUnitButton.UnitPosition.List:
                            if (isInPlayerTeam)
                            {
                                return;
                            }
                            
                            SFXManager.I.PlaySFX(UISound.Confirm);
                            // The argument order is the reverse of the Use case: the menu's card
                            // is now the team slot and the clicked card the incoming list unit.
                            SelectTeamMemberFromList(contextualUnitMenu.CurrentUnitButton, selectedUnitButton);
                            ResetToIdle();
                            break;
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Cancels a pending Hide so a reopen during the exit animation keeps the screen, and
        /// blocks clicks for the 0.5 s enter animation.
        /// </summary>
        void Show()
        {
            isClosing = false;
            gameObject.SetActive(true);
            this.CancelInvokeMethod(Hide);

            ResetToIdle();

            isMoving = true;
            this.InvokeMethod(StopMoving, .5f);

            uiPreMatch.SetPreMatchInfoVisible(false);
            animation.Play("ManageTeamEnter");
        }

        /// <summary>
        /// Runs 0.5 s after the close click unless Show cancelled it; clears both flags before
        /// closing the modal.
        /// </summary>
        void Hide()
        {
            isClosing = false;
            isMoving = false;
            MonoSingleton<UIManager>.I.CloseLatestModal(true);
        }

        /// <summary>
        /// Clears all highlights, closes the menu and stops any auto-scroll; a stopped scroll never
        /// opens its menu, since the coroutine only shows it at its end.
        /// </summary>
        public void ResetToIdle()
        {
            playerTeam.HighlightAll(false);
            unitList.HighlightAll(false);
            contextualUnitMenu.Close();

            teamManagementState = TeamManagementState.Idle;
            
            isAutoScrolling = false;
            if (autoScrollCO != null)
                StopCoroutine(autoScrollCO);
            autoScrollCO = null;
        }

        /// <summary>
        /// Updates the team model by key, then shows the list unit on the team card; the list card
        /// keeps its own data and only its full state changes on refresh.
        /// </summary>
        void SelectTeamMemberFromList(UIUnitButton teamUnitButton, UIUnitButton listUnitButton)
        {
            Singleton<DataManager>.I.teamManager.SwitchTeamMember(teamUnitButton.Key, listUnitButton.Key);

            UnitData unit = listUnitButton.UnitData;

            teamUnitButton.SetUnitData(unit);

            RefreshStateAll();
        }

        void SwitchTeamMembers(UIUnitButton teamUnitButton1, UIUnitButton teamUnitButton2)
        {
            // The two units trade slots; both slots are read before either changes.
            TeamData team = Singleton<DataManager>.I.teamManager.PlayerTeam;
            int slot1 = team.GetSlotIndex(teamUnitButton1.UnitData);
            team.ForceUnit(team.GetSlotIndex(teamUnitButton2.UnitData), teamUnitButton1.UnitData);
            team.ForceUnit(slot1, teamUnitButton2.UnitData);

            // unit1 is kept aside because the first SetUnitData below overwrites it.
            UnitData unit1 = teamUnitButton1.UnitData;
            teamUnitButton1.SetUnitData(teamUnitButton2.UnitData);
            teamUnitButton2.SetUnitData(unit1);

            RefreshStateAll();
        }

        void RefreshStateAll()
        {
            playerTeam.RefreshStateAll();
            unitList.RefreshStateAll();
        }

        /// <summary>
        /// Restarts a single 0.2 s window; repeated actions extend it rather than stacking timers.
        /// </summary>
        void PerformAction()
        {
            justActed = true;
            this.CancelInvokeMethod(ResetJustActed);
            this.InvokeMethod(ResetJustActed, .2f);
        }

        void ResetJustActed()
        {
            justActed = false;
        }

        /// <summary>
        /// Outside the tutorial, any left mouse release while the menu is showing schedules an
        /// auto-close 0.2 s later, which a click that acted in that window cancels through
        /// justActed.
        /// </summary>
        void LateUpdate()
        {
            if (Singleton<DataManager>.I.profileManager.IsTutorial)
                return;
            
            if (contextualUnitMenu.isActiveAndEnabled && Input.GetMouseButtonUp(0))
            {
                this.InvokeMethod(TryAutoClose, .2f);
            }
        }

        void TryAutoClose()
        {
            if (!justActed)
            {
                ResetToIdle();
            }
        }

        /// <summary>
        /// If the content is shorter than the mask there is nothing to scroll and the menu opens at
        /// once. Otherwise the card's position in content space becomes a normalized scroll
        /// position, shifted toward the middle of the view, and a coroutine scrolls there before
        /// opening the menu.
        /// </summary>
        public void CenterAndShowMenuAt(UIUnitButton targetUnitButton)
        {
            isAutoScrolling = true;
            
            RectTransform targetRT = targetUnitButton.GetComponent<RectTransform>();
            
            Vector2 maskSize = maskTransform.rect.size;
            Vector2 maskHalfSize = maskTransform.rect.size / 2;
            Vector2 contentSize = scrollRect.content.rect.size;

            if (maskSize.y > contentSize.y)
            {
                contextualUnitMenu.ShowAt(targetUnitButton);
                return;
            }

            // Treats the card's anchored position as a point in its parent's space and converts it
            // into content space through world space.
            Vector3 targetContentRelativePosition = scrollRect.content.InverseTransformPoint(targetRT.parent.TransformPoint(targetRT.anchoredPosition));

            // Shifts the aim point by a quarter of the card's width and height.
            targetContentRelativePosition += new Vector3(targetRT.rect.size.x, targetRT.rect.size.y, 0) * .25f;
            
            // Example: content 1000 high, mask 400 (half 200), card at y = -400 gives -400 / -800
            // = 0.5, so y = 1 - 0.5 = 0.5, with 1 at the top.
            Vector2 normalizedPosition = new Vector2(
                Mathf.Clamp01(targetContentRelativePosition.x / (contentSize.x - maskHalfSize.x)),
                1f - Mathf.Clamp01(targetContentRelativePosition.y / -(contentSize.y - maskHalfSize.y)));

            Vector2 centerOffsetNormalized =
                new Vector2(maskHalfSize.x / contentSize.x, maskHalfSize.y / contentSize.y);
            
            // Continuing the example, y becomes 0.5 + 0.5 * 200 / 1000 = 0.6; for x, content 800
            // wide, mask half 200 and a start of 0.5 give 0.5 - 0.5 * 200 / 800 = 0.375.
            normalizedPosition.x -= (1f - normalizedPosition.x) * centerOffsetNormalized.x;
            normalizedPosition.y += normalizedPosition.y * centerOffsetNormalized.y;

            normalizedPosition.x = Mathf.Clamp01(normalizedPosition.x);
            normalizedPosition.y = Mathf.Clamp01(normalizedPosition.y);

            if (autoScrollCO != null)
                StopCoroutine(autoScrollCO);

            autoScrollCO = StartCoroutine(AutoScrollCO(normalizedPosition, targetUnitButton));
        }

        /// <summary>
        /// Only the vertical axis is animated, at autoScrollSpeed normalized units per second,
        /// until it is within 0.01 of the target; the horizontal normalized position is written as
        /// 0 on each step.
        /// </summary>
        IEnumerator AutoScrollCO(Vector2 targetNormalizedPosition, UIUnitButton targetUnitButton)
        {
            Vector2 scrollPosition = Vector2.zero;
            
            while(Math.Abs(scrollRect.normalizedPosition.y - targetNormalizedPosition.y) > .01f)
            {
                scrollPosition.y = Mathf.MoveTowards(scrollRect.normalizedPosition.y, targetNormalizedPosition.y, Time.deltaTime * autoScrollSpeed);
                scrollRect.normalizedPosition = scrollPosition;
                yield return null;
            }

            // The handle and flag are cleared before the menu shows, so later scrollbar changes
            // reset to Idle again.
            autoScrollCO = null;

            isAutoScrolling = false;
            contextualUnitMenu.ShowAt(targetUnitButton);
        }

        /// <summary>
        /// Each call starts its own coroutine, so several queued clicks all replay once movement
        /// stops.
        /// </summary>
        public void OnUnitSelected_WaitForOpen(UIUnitButton.UnitPosition position, string itemKey)
        {
            StartCoroutine(OnUnitSelected_WaitForOpenCO(position, itemKey));
        }

        IEnumerator OnUnitSelected_WaitForOpenCO(UIUnitButton.UnitPosition position, string itemKey)
        {
            while (isMoving)
            {
                yield return null;
            }

            // Replays through OnUnitSelected, which queues the click again if the screen is
            // closing or moving by then.
            OnUnitSelected(position, itemKey);
        }
    }
}
