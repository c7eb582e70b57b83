/*
 * Runs the end-of-match screen in three stages tracked by statusIndex: 0 while experience
 * animates, 1 once the bars show their final values, and 2 at the recap. OnEnable resets the stage
 * and starts EndMatchCO, which works out and applies each unit's experience, saves the game state
 * and animates every unit's bar. A mouse release in LateUpdate skips ahead one stage.
 * EndExperiencGain and GoToRecap return early once their stage is reached, so each runs once per
 * enable, whether reached by a click, the timer or the coroutine.
 */
using System.Collections;
using System.Linq;
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio.UI
{
    public class UIMatchEnd : MonoBehaviour
    {
        public UITeamEndMatch uiTeam;
        public GameObject xpGainPanel;
        public GameObject recapPanel;
        
        public float xpGainDelay = 2f;
        
        public UIEndMatchRecap recap;

        /// <summary>
        /// 0 = experience animating, 1 = final values shown and recap timer pending, 2 = recap or
        /// main menu shown.
        /// </summary>
        int statusIndex;

        MatchResult latestMatchResults;
        
        void OnEnable()
        {
            statusIndex = 0;
            StartCoroutine(EndMatchCO());
        }
        
        IEnumerator EndMatchCO()
        {
            xpGainPanel.SetActive(false);
            recapPanel.SetActive(false);
            
            
            latestMatchResults = Singleton<DataManager>.I.matchManager.LatestMatchResult;

            xpGainPanel.SetActive(true);
            
            uiTeam.SetTeam(Singleton<DataManager>.I.teamManager.PlayerTeam);

            var enemyTeamData = Singleton<DataManager>.I.matchManager.EnemyTeam;

            var units = Singleton<DataManager>.I.teamManager.PlayerTeam.Units.ToList();

            // Before-gain level and experience for each unit, indexed like units, so the bars can
            // animate from the old values after the data changes.
            var previousLevels = new int[3];
            var previousExperiences = new int[3];

            for (int i = 0; i < units.Count; i++)
            {
                var unit = units[i];

                var gainedExperience = BattleFormulas.ExpGainedPerBattle(latestMatchResults.playerWon, unit, enemyTeamData);
                // Quitting gives zero experience, but the before values are still recorded so the
                // bars animate with no change.
                if (latestMatchResults.quitBattle)
                {
                    gainedExperience = 0;
                }

                previousLevels[i] = unit.Level;
                previousExperiences[i] = unit.Experience;

                // The gain is written to the unit data now; the animation later replays it from
                // the stored before values.
                unit.AddExperience(gainedExperience);
            }
            
            uiTeam.RefreshStateAll();

            if (latestMatchResults.showResultsScreen)
            {
                // The game state is saved only for matches that show the results screen.
                yield return StartCoroutine(Singleton<DataManager>.I.profileManager.UpdateGameStateAfterBattleCO(latestMatchResults));    
            }
            
            MonoSingleton<UIManager>.I.CloseAllModals();
            
            for (int i = 0; i < units.Count; i++)
            {
                var unit = units[i];
                var ui = uiTeam.GetUnitUI(i);
                // All bars animate at once, each coroutine running on its own unit UI. Only the
                // last unit's coroutine is awaited; with three units that is index 2, and the
                // others are not awaited.
                var coroutine = ui.StartCoroutine(ui.ShowExperienceGainCO(previousExperiences[i], unit.Experience, previousLevels[i], unit.Level));

                if (i == units.Count - 1)
                {
                    yield return coroutine;       
                }
            }
            
            yield return new WaitForSeconds(1f);
            // If a click already moved past stage 0, this call returns without effect.
            EndExperiencGain();
        }
        
        public void EndExperiencGain()
        {
            if (statusIndex >= 1)
            {
                return;
            }

            statusIndex = 1;
            
            var units = Singleton<DataManager>.I.teamManager.PlayerTeam.Units.ToList();

            for (int i = 0; i < units.Count; i++)
            {
                // Stop cancels the running bar animation and snaps the level and bar to the unit's
                // final values.
                uiTeam.GetUnitUI(i).Stop( units[i].Experience, units[i].Level);
            }
            
            // The recap follows after xpGainDelay (2 s by default), unless a click in stage 1
            // reaches it sooner.
            this.InvokeMethod(GoToRecap, xpGainDelay);
        }

        public void GoToRecap()
        {
            if (statusIndex >= 2)
            {
                return;
            }

            statusIndex = 2;

            var units = Singleton<DataManager>.I.teamManager.PlayerTeam.Units.ToList();

            for (int i = 0; i < units.Count; i++)
            {
                // Repeated so the bars are final even when the recap is reached without
                // EndExperiencGain.
                uiTeam.GetUnitUI(i).Stop( units[i].Experience, units[i].Level);
            }
            
            xpGainPanel.SetActive(false);

            // With shards disabled the recap panel is skipped and the main menu is shown.
            if (!ConfigManager.AppConfig.disableElestarShards)
            {
                recapPanel.SetActive(true);
                recap.Show(latestMatchResults, Singleton<DataManager>.I.PreviousScore);
            }
            else
            {
                MonoSingleton<UIManager>.I.ShowMenu(UIMenuType.MainMenu);
            }
        }
        
        void LateUpdate()
        {
            // Releases are ignored while a confirmation or loading modal is open, so clicks on
            // those modals do not advance the stages.
            if (Input.GetMouseButtonUp(0) && !MonoSingleton<UIManager>.I.IsModalOpen(UIMenuType.UserConfirmation) && !MonoSingleton<UIManager>.I.IsModalOpen(UIMenuType.Loading))
            {
                if (statusIndex == 1)
                {
                    GoToRecap();    
                }
                else if (statusIndex == 0)
                {
                    EndExperiencGain();
                }
            }
        }
    }
}
