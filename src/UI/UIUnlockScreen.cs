/*
 * Unlock-code screen with three panels, of which ShowPanel keeps one active. A submitted code
 * locks the controls and goes to the unlock manager. On success, each notified unlock plays as a
 * timed popup that a click can cut short. Either way a result message stays for two seconds.
 * ShowUnlocksCO is public so other screens can play unlocks, optionally followed by a recap list
 * of spawned items.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using RenraVio.Gameplay;

namespace RenraVio.UI
{
    public class UIUnlockScreen : MonoBehaviour
    {
        #region INSPECTOR VALUES

        [Header ("Panels")]
        public GameObject insertCodePanelGO;
        public GameObject animationElementPanelGO;
        public GameObject unlockRecapPanelGO;

        [Header ("Insert Code")]
        public InputField inputFieldUI;
        public UIButton insertButton;
        public UIButton closeButton;
        /// <summary>
        /// RefreshUI closes its tooltip whenever the code field is clicked, edited or submitted.
        /// </summary>
        public UIHintButton hintButton;

        public Text inputCodeText;
        public Text correctCodeText;
        public Text wrongCodeText;

        [Header ("Animation Elements")]
        public UIUnlockAnimationElement unlockAnimationElement;
        public Animation popupAnimation;
        public UIUnlockItem unlockItemPrefab;

        public float unlockBeforeTime = 0.5f;
        public float unlockAfterTime = 1f;
        public float popUpAnimTime = 0.5f;

        #endregion

        #region PRIVATE VALUES

        /// <summary>
        /// Recap items spawned from the prefab; ClearUnlockButtons destroys them and empties the
        /// list.
        /// </summary>
        private List<UIUnlockItem> buttons = new List<UIUnlockItem> ();
        /// <summary>
        /// Set by a click on the animation element and read by both wait loops; cleared only after
        /// the current item's waits are done.
        /// </summary>
        private bool skipCurrentElement = false;

        #endregion

        #region UNITY CALLS

        private void Start ()
        {
            // The two event subscriptions made here are removed again in OnDestroy.
            inputFieldUI.GetComponent<UIInputFieldClick>().onClick += RefreshUI;
            inputFieldUI.onValueChanged.AddListener (HandleCodeInput);
            insertButton.onPerformAction += HandleInsertCode;

            correctCodeText.gameObject.SetActive (false);
            wrongCodeText.gameObject.SetActive (false);
        }

        private void OnDestroy ()
        {
            inputFieldUI.GetComponent<UIInputFieldClick>().onClick -= RefreshUI;
            insertButton.onPerformAction -= HandleInsertCode;
        }

        private void RefreshUI ()
        {
            hintButton.ForceClose ();
        }

        private void HandleCodeInput (string txt)
        {
            RefreshUI ();
        }

        private void HandleInsertCode ()
        {
            RefreshUI ();

            string codeText = inputFieldUI.text;

            StartCoroutine (HandleCodeInputSendCO (codeText));
        }

        private IEnumerator HandleCodeInputSendCO (string codeText)
        {
            // Close, field and submit stay disabled for the whole request and message display, and
            // are re-enabled together below.
            closeButton.SetEnabled (false);
            inputFieldUI.enabled = false;
            insertButton.SetEnabled (false);

            ClearUnlockButtons ();

            // fake loading - setup
            inputCodeText.gameObject.SetActive (false);
            // While the request runs, the correct-code text shows the checking message in place of
            // the input label.
            Localization.GetTextUI (correctCodeText, "UI_code_checking");
            correctCodeText.gameObject.SetActive (true);

            ResponseWrapper<UnlockResponseData> ref_response = new ResponseWrapper<UnlockResponseData> ();
            UnlockInputData inputData = new UnlockInputData ()
            {
                k = Singleton<DataManager>.I.profileManager.AuthKey,
                code = codeText
            };

            // The unlock manager fills ref_response in place, and it is read only after the
            // coroutine finishes.
            yield return StartCoroutine (Singleton<DataManager>.I.unlockManager.TryUnlockCodeCO (inputData, ref_response));

            if (ref_response.Success ())
            {
                SFXManager.I.PlaySFX (UISound.Success);

                // show unlocks on screen
                string[] unlockKeys = ref_response.content.unlocks;
                // No recap here: the code screen plays only the popups and then shows its own
                // success message.
                yield return StartCoroutine (ShowUnlocksCO (unlockKeys, false));

                // show a message of completion

                Localization.GetTextUI (correctCodeText, "UI_code_CorrectCode");

                inputFieldUI.text = string.Empty;

                // Shows the message for 2 s before the input comes back.
                yield return new WaitForSeconds (2f);
            }
            else
            {
                SFXManager.I.PlaySFX (UISound.Error);

                correctCodeText.gameObject.SetActive (false);
                wrongCodeText.gameObject.SetActive (true);

                // The message key is Error_ followed by the name of the visible error type.
                Localization.GetTextUI (wrongCodeText, "Error_" + ref_response.VisibleErrorType);

                yield return new WaitForSeconds (2f);
            }

            // fake loading - remove
            wrongCodeText.gameObject.SetActive (false);
            correctCodeText.gameObject.SetActive (false);
            inputCodeText.gameObject.SetActive (true);

            closeButton.SetEnabled (true);
            inputFieldUI.enabled = true;
            insertButton.SetEnabled (true);

            // errorData is read only once Error() is true. Error code A20 logs the player out and
            // returns to the splash screen, after the controls have been restored.
            if (ref_response.Error () && ref_response.errorData.errcode == "A20")
            {
                // token expired?, disconnect
                Singleton<DataManager>.I.profileManager.Logout ();
                MonoSingleton<UIManager>.I.ShowMenu (UIMenuType.SplashScreen);
            }
        }

        private void OnEnable ()
        {
            // Every time the screen opens, the code field, old recap items and panel choice are
            // reset.
            inputFieldUI.text = string.Empty;
            ClearUnlockButtons ();
            ShowPanel (insertCodePanelGO);
        }

        #endregion

        #region IMPLEMENTATION

        private void ClearUnlockButtons ()
        {
            foreach (UIUnlockItem button in buttons)
            {
                Destroy (button.gameObject);
            }
            buttons.Clear ();
        }

        public IEnumerator ShowUnlocksCO (string[] unlockKeys, bool withRecap)
        {
            List<UnlockItemData> unlockItemDatas = new List<UnlockItemData> ();

            // Keys whose item has IsUnlockNotified false are dropped, so they get no popup and no
            // recap entry.
            foreach (string unlockKey in unlockKeys)
            {
                CollectionItem item = UnlockItemsHelper.GetItemFromUnlockKey (unlockKey);
                if (!item.IsUnlockNotified)
                {
                    continue;
                }

                UnlockItemData unlockItemData = UnlockItemsHelper.GenerateUnlockItemData (unlockKey);

                unlockItemDatas.Add (unlockItemData);
            }

            foreach (UnlockItemData unlockItemData in unlockItemDatas)
            {
                // For each item, all panels stay hidden for unlockBeforeTime. Then the element is
                // filled and shown, and a skippable popUpAnimTime wait runs before the popup
                // animation plays.
                HideAllPanels ();
                yield return new WaitForSeconds (unlockBeforeTime);
                ShowPanel (animationElementPanelGO);
                unlockAnimationElement.SetUnlockItemData (unlockItemData);

                yield return StartCoroutine (WaitOrSkip (popUpAnimTime));
                popupAnimation.Play ();

                // we play the animation relative to a certain window of time - say, 2s
                // if the animation takes more time we play the rest of the animation in deifferent bits until 2s has passed or user clicked
                if (unlockAfterTime > 0)
                {
                    // Waits the rest of unlockAfterTime: with 1 and 0.5 that is another 0.5 s, so
                    // each item is shown about 1 s. If unlockAfterTime is below popUpAnimTime, the
                    // period is negative and the wait ends at once.
                    yield return StartCoroutine (WaitOrSkip (unlockAfterTime - popUpAnimTime));
                }
                else
                {
                    // An unlockAfterTime of zero or less keeps the item up until the player
                    // clicks.
                    yield return StartCoroutine (WaitForeverOrSkip ());
                }

                // A click during the popup wait leaves the flag set, so the following wait also
                // ends at once. Clearing it here keeps the next item from being skipped.
                skipCurrentElement = false;
            }

            // show all of them in a recap
            if (withRecap)
            {
                ShowPanel (unlockRecapPanelGO);
                foreach (UnlockItemData unlockItemData in unlockItemDatas)
                {
                    // Each recap entry is a copy of the prefab and is kept in buttons so it can be
                    // destroyed later.
                    UIUnlockItem button = unlockItemPrefab.DuplicateInstance ();
                    button.gameObject.SetActive (true);
                    button.SetUnlockItemData (unlockItemData);

                    buttons.Add (button);
                }

                // remove prefab
                unlockItemPrefab.gameObject.SetActive (false);
            }
        }

        private IEnumerator WaitOrSkip (float period)
        {
            float t = 0f;
            // Counts Time.deltaTime, so the wait follows the time scale. A period of zero or less
            // returns without yielding.
            while (t < period)
            {
                t += Time.deltaTime;

                if (skipCurrentElement)
                {
                    yield break;
                }

                yield return null;
            }
        }

        private IEnumerator WaitForeverOrSkip ()
        {
            while (true)
            {
                if (skipCurrentElement)
                {
                    yield break;
                }

                yield return null;
            }
        }

        public void SkipCurrentElement ()
        {
            skipCurrentElement = true;
        }

        public void ShowInsertCodePanel ()
        {
            ShowPanel (insertCodePanelGO);
        }

        /// <summary>
        /// Activates the given panel and deactivates the other two. Passing null, as HideAllPanels
        /// does, hides all three.
        /// </summary>
        private void ShowPanel (GameObject shownGo)
        {
            insertCodePanelGO.SetActive (shownGo == insertCodePanelGO);
            animationElementPanelGO.SetActive (shownGo == animationElementPanelGO);
            unlockRecapPanelGO.SetActive (shownGo == unlockRecapPanelGO);
        }

        private void HideAllPanels ()
        {
            ShowPanel (null);
        }

        #endregion
    }
}
