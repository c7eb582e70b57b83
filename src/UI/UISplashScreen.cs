/*
 * Each time it is enabled, the splash screen starts game init, waits, and fills a loading bar from
 * the game manager's progress, then pads the bar with a faked rise. It checks the server and, if
 * versioning is on, the app version, blocking with a quit dialog on a version error. For a
 * logged-in player it refreshes the status and runs the welcome chain. It then shows the buttons,
 * or jumps into the battle tutorial when the config asks for it. fastDebugMode removes the
 * cosmetic waits.
 */
using System.Collections;
using System.Collections.Generic;
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;
using RenraVio.Gameplay;

namespace RenraVio.UI
{
    public class UISplashScreen : MonoBehaviour
    {
        #region INSPECTOR VALUES

        [Header ("Panels")]
        public GameObject buttonsPanelGO;
        public GameObject loadingPanelGO;
        public Image slider;

        [Header ("Loading")]
        public float loadingBarDelay = 2f;
        public float fakeLoadingTime = 2f;

        #endregion

        #region UNITY CALLS

        private void OnEnable ()
        {
            // InitGame is called before the coroutine starts, so loading is already under way when
            // the progress loop polls it.
            MonoSingleton<GameManager>.I.InitGame ();
            StartCoroutine (LoadingCO ());
        }

        #endregion

        #region IMPLEMENTATION

        private IEnumerator LoadingCO ()
        {
            loadingPanelGO.SetActive (false);
            buttonsPanelGO.SetActive (false);

            if (!MonoSingleton<ConfigManager>.I.appConfig.fastDebugMode)
            {
                yield return new WaitForSeconds (loadingBarDelay);
            }

            slider.fillAmount = 0;
            loadingPanelGO.SetActive (true);

            // Polls once per frame, copying LoadingProgression into the bar until the game manager
            // reports Loaded.
            while (!MonoSingleton<GameManager>.I || !MonoSingleton<GameManager>.I.Loaded)
            {
                slider.fillAmount = MonoSingleton<GameManager>.I.LoadingProgression;
                yield return null;
            }

            if (!MonoSingleton<ConfigManager>.I.appConfig.fastDebugMode)
            {
                // The bar then climbs from 0.8 to full over random pauses, whatever value the real
                // progress had reached.
                yield return StartCoroutine (FakeLoadingBarRiseCO (0.8F, 1f));
            }

            if (!MonoSingleton<ConfigManager>.I.appConfig.fastDebugMode)
            {
                yield return new WaitForSeconds (0.5f);
            }

            // checks that the server is online

            bool connectionOk = true;
            ResponseWrapper<ProfileManager.CheckResponseData> checkResponse = new ResponseWrapper<ProfileManager.CheckResponseData> ();
            yield return Singleton<DataManager>.I.profileManager.CheckWithErrorCO (checkResponse);

            // A failed server check only skips the version check; the rest of the flow still runs.
            if (checkResponse.Error ())
            {
                connectionOk = false;
            }

            // checks the version, if there is a newer version we will not grant access
            if (connectionOk && MonoSingleton<ConfigManager>.I.appConfig.useVersioning)
            {
                ResponseWrapper<ProfileManager.VersionResponseData> response = new ResponseWrapper<ProfileManager.VersionResponseData> ();
                yield return Singleton<DataManager>.I.profileManager.VersionCO (response);

                // A version error ends the splash here. Both dialog actions quit the app, and the
                // first opens a link before quitting.
                if (response.Error ())
                {
                    MonoSingleton<UISession>.I.ShowErrorConfirmation (VisibleErrorType.Version, () =>
                    {
                        string url = "https://play.google.com/store/apps/details?id=com.example.battleapp";
                        url = Localization.ReplaceParameter (url, SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);

                        Debug.Log ("Opening URL " + url);
                        Application.OpenURL (url);
                        Application.Quit ();
                    },
                    () =>
                    {
                        Application.Quit ();
                    });
                    yield break;
                }
            }

            // status on me

            if (!MonoSingleton<ConfigManager>.I.appConfig.fakeLogin && !MonoSingleton<ConfigManager>.I.appConfig.autoStartBattleTutorial)
            {
                // The status refresh and welcome chain run only for a player who is already logged
                // in. They are skipped under fake login or tutorial auto-start.
                if (Singleton<DataManager>.I.profileManager.IsLogged)
                {
                    yield return StartCoroutine (Singleton<DataManager>.I.profileManager.GameStatusCO (new ProfileManager.GameStatusInputData ()
                    {
                        k = Singleton<DataManager>.I.profileManager.AuthKey
                    }, null));

                    MonoSingleton<UILoginHandler>.I.ShowWelcomeFeedback ();
                }
            }

            // show the buttons
            loadingPanelGO.SetActive (false);
            buttonsPanelGO.SetActive (true);

            if (MonoSingleton<ConfigManager>.I.appConfig.autoStartBattleTutorial)
            {
                // we start the tutorial

                Singleton<DataManager>.I.matchManager.SetMatchType (MatchType.Tutorial, ignoreIfAlreadySet: true);
                // The match type becomes Tutorial unless one is already set, and the match is
                // generated before the battle screen opens.
                Singleton<DataManager>.I.matchManager.GenerateCurrentMatch ();

                MonoSingleton<UIManager>.I.ShowMenu (UIMenuType.BattleScreen);
            }
        }

        #endregion

        /// <summary>
        /// Raises the bar in random steps. Each step waits 0 to 0.5 s and adds that wait divided by
        /// fakeLoadingTime. For example, with fakeLoadingTime 2, a 0.3 s wait lifts 0.8 to 0.95.
        /// </summary>
        private IEnumerator FakeLoadingBarRiseCO (float from, float to)
        {
            float ratio = from;

            while (ratio < to)
            {
                // fake loading bar (random stops and restart and long loading time
                float dt = Random.value * 0.5f;
                yield return new WaitForSeconds (dt);

                ratio += dt / fakeLoadingTime;
                slider.fillAmount = ratio;
            }

            // The last step can overshoot, so the bar is set to the target exactly.
            ratio = to;
            slider.fillAmount = ratio;
        }
    }
}
