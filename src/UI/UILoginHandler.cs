/*
 * Runs a guest login and the screens that follow it. RequestAttempt shows the loading menu and
 * runs a login coroutine. That coroutine sets the requestSuccessful and latestError fields, which
 * then decide between the error dialog and the welcome chain. The chain shows the daily message,
 * then the personal warning, then a named welcome for non-guests. Each step is the close callback
 * of the one before. It ends by checking for new content, playing any unlocks and opening the main
 * menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;

namespace RenraVio.UI
{
    public class UILoginHandler : MonoSingleton<UILoginHandler>
    {
        /// <summary>
        /// Set by the login coroutine and read by RequestAttemptCO only after that coroutine has
        /// finished.
        /// </summary>
        private bool requestSuccessful;
        private string latestErrorCode = string.Empty;
        private VisibleErrorType latestErrorType;

        #region GUEST

        public void RequestGuestLogin ()
        {
            // If a previous user is on record, the first dialog action sends the player to the
            // login screen and the second goes on as a guest. If there is none, guest login starts
            // at once.
            if (Singleton<DataManager>.I.profileManager.HasLastUser)
            {
                // ask before logging in as guest
                MonoSingleton<UISession>.I.ShowUserConfirmation ("UI_login_confirm_guest_title", "UI_login_confirm_guest_message", () =>
                {
                    MonoSingleton<UIManager>.I.ShowMenu (UIMenuType.LoginScreen);
                },
                () =>
                {
                    RequestAttempt (GuestLoginCO ());
                });
            }
            else
            {
                // login as guest
                RequestAttempt (GuestLoginCO ());
            }
        }

        public IEnumerator GuestLoginCO ()
        {
            if (MonoSingleton<ConfigManager>.I.appConfig.verboseLogin)
                Debug.Log ("Login - trying to login as a guest (light register)");

            // connect with the guest
            ProfileManager.LightRegisterInputData inputData = new ProfileManager.LightRegisterInputData ()
            {
                i = Singleton<DataManager>.I.profileManager.DeviceID
            };

            ResponseWrapper<ProfileManager.LightRegisterResponseData> response = new ResponseWrapper<ProfileManager.LightRegisterResponseData> ();

            // Fake login skips the network and builds a status-200 response with empty content.
            // The success check below still also depends on an auth key being present.
            if (MonoSingleton<ConfigManager>.I.appConfig.fakeLogin)
            {
                response.status = 200;
                response.content = new ProfileManager.LightRegisterResponseData ();
                requestSuccessful = true;
            }
            else
            {
                yield return StartCoroutine (Singleton<DataManager>.I.profileManager.LightRegisterCO (inputData, false, response));
            }

            // Set whatever the outcome, so ShowWelcomeFeedbackStepThree skips the named welcome
            // after any guest attempt.
            Singleton<DataManager>.I.profileManager.IsGuest = true;

            // Success needs both a good response and a stored auth key. Only then is the game
            // status fetched with that key.
            if (response.Success () && !Singleton<DataManager>.I.profileManager.AuthKeyIsNull)
            {
                if (MonoSingleton<ConfigManager>.I.appConfig.verboseLogin)
                    Debug.Log ("Login - light register success");

                requestSuccessful = true;

                // status on me
                yield return StartCoroutine (Singleton<DataManager>.I.profileManager.GameStatusCO (new ProfileManager.GameStatusInputData ()
                {
                    k = Singleton<DataManager>.I.profileManager.AuthKey
                }, null));
            }
            else
            {
                if (MonoSingleton<ConfigManager>.I.appConfig.verboseLogin)
                    Debug.Log ("Login - light register failed");

                // Keeps the failure details for RequestAttemptCO, which hands them to ShowError.
                latestErrorType = response.VisibleErrorType;
                latestErrorCode = response.ErrorCode;

                requestSuccessful = true;

                // unable to contact the guest? Use the full offline state
                Singleton<DataManager>.I.profileManager.CleanupOfflineGameState ();
            }
        }

        #endregion

        #region COMMON

        public void RequestAttempt (IEnumerator loginRoutine)
        {
            // The loading menu and the result handling run inside RequestAttemptCO, and the caller
            // gets control back at once.
            StartCoroutine (RequestAttemptCO (loginRoutine));
        }

        private IEnumerator RequestAttemptCO (IEnumerator loginRoutine)
        {
            MonoSingleton<UIManager>.I.ShowMenu (UIMenuType.Loading);

            // Yielding the started coroutine waits for the login to finish before the loading
            // modal is closed.
            yield return StartCoroutine (loginRoutine);

            MonoSingleton<UIManager>.I.CloseLatestModal ();

            if (requestSuccessful)
            {
                SFXManager.I.PlaySFX (UISound.Success);

                ShowWelcomeFeedback ();
            }
            else
            {
                SFXManager.I.PlaySFX (UISound.Error);

                MonoSingleton<UISession>.I.ShowError (latestErrorType, latestErrorCode);
            }
        }

        public void ShowWelcomeFeedback ()
        {
            // show welcome message
            // if daily message is there, show that first

            string dailyMessage = Singleton<DataManager>.I.profileManager.LatestLoginConfig != null ? Singleton<DataManager>.I.profileManager.LatestLoginConfig.daily_message : string.Empty;

            // With no login config the message is empty, so this step is skipped and step two runs
            // directly.
            if (dailyMessage != string.Empty)
            {
                MonoSingleton<UISession>.I.ShowFeedback (true, dailyMessage, ShowWelcomeFeedbackStepTwo);
            }
            else
            {
                ShowWelcomeFeedbackStepTwo ();
            }
        }

        private void ShowWelcomeFeedbackStepTwo ()
        {
            string personalWarning = Singleton<DataManager>.I.profileManager.LatestLoginConfig != null ? Singleton<DataManager>.I.profileManager.LatestLoginConfig.personal_warning : string.Empty;

            // Same pattern as step one: a non-empty personal warning is shown first, with step
            // three as its close callback.
            if (personalWarning != string.Empty)
            {
                MonoSingleton<UISession>.I.ShowFeedback (false, personalWarning, ShowWelcomeFeedbackStepThree);
            }
            else
            {
                ShowWelcomeFeedbackStepThree ();
            }
        }

        private void ShowWelcomeFeedbackStepThree ()
        {
            if (Singleton<DataManager>.I.profileManager.IsGuest)
            {
                // no need for welcome feedback - connecting as guest
                EndLogin ();
                return;
            }

            // otherwise, show new welcome

            string welcomeFeedback = Localization.GetText ("UI_login_welcome", false);
            // The username fills the parameter slot of the localized welcome text.
            welcomeFeedback = Localization.ReplaceParameter (welcomeFeedback, Singleton<DataManager>.I.profileManager.Username);

            MonoSingleton<UISession>.I.ShowFeedback (true, welcomeFeedback, EndLogin);
        }

        private void EndLogin ()
        {
            // go back to main menu!
            StartCoroutine (CheckForUpdatedContentCO ());
        }

        private IEnumerator CheckForUpdatedContentCO ()
        {
            ResponseWrapper<ProfileManager.NewContentResponseData> response = new ResponseWrapper<ProfileManager.NewContentResponseData> ();
            // Yielding the IEnumerator runs NewContentCO as a nested coroutine, so response is
            // filled before it is read.
            yield return Singleton<DataManager>.I.profileManager.NewContentCO (response);

            // Each level is null-checked, so a reply with no content or an empty list skips the
            // unlock screen.
            if (response.content != null && response.content.contents != null && response.content.contents.Length > 0)
            {
                // we have new unlock!

                MonoSingleton<UIManager>.I.ShowMenu (UIMenuType.UnlockScreen);
                // Waits until every unlock has played; false means no recap panel.
                yield return MonoSingleton<UISession>.I.unlockScreen.ShowUnlocksCO (response.content.contents, false);
            }

            // All modals close before the main menu opens, so no login dialog stays on top.
            MonoSingleton<UIManager>.I.CloseAllModals ();
            MonoSingleton<UIManager>.I.ShowMenu (UIMenuType.MainMenu);
        }

        #endregion
    }
}
