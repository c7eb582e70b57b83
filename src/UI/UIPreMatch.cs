/*
 * Prepares the pre-match screen each time it opens: it refreshes the profile, forces a fixed
 * three-unit formation in the tutorial, shows the player team, generates the match and shows its
 * title and enemy team. It subscribes to the difficulty widget, so a difficulty change regenerates
 * the enemy team and redraws it. SetPreMatchInfoVisible toggles the enemy panel, options and
 * buttons, and the team management screen also calls it when it opens and closes. Clicks on team
 * cards come here and open team management, which then receives the same click.
 */
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIPreMatch : MonoSingleton<UIPreMatch>
    {
        public UITeam playerTeamUI;
        public UITeam enemyTeamUI;
        public UIChallangeTitle uiChallangeTitle;
        public UIMatchDifficulty uiMatchDifficulty;
        public UIStartTutorialButton uiStartTutorialButton;
        public GameObject optionsUI;
        public GameObject buttonsUI;
        public UIButton backButton;

        void OnEnable()
        {
            // The profile is refreshed only outside the tutorial; inside it the forced formation
            // below sets the team instead.
            if (!Singleton<DataManager>.I.profileManager.IsTutorial)
                Singleton<DataManager>.I.RefreshProfile();

            // enforce special formation for Training/Tutorial if in Intro
            if (Singleton<DataManager>.I.profileManager.IsTutorial)
            {
                TeamData teamData = Singleton<DataManager>.I.teamManager.PlayerTeam;
                // Slots 1, 0 and 2 receive fixed units by key, overwriting whatever the saved team
                // held there.
                teamData.ForceUnit(1, Singleton<DataManager>.I.unitManager.GetPlayerUnitData(MonoSingleton<ConfigManager>.I.appConfig.trainingUnitKey));
                teamData.ForceUnit(0, Singleton<DataManager>.I.unitManager.GetPlayerUnitData("Karak"));
                teamData.ForceUnit(2, Singleton<DataManager>.I.unitManager.GetPlayerUnitData("Zefyr"));
            }
            
            playerTeamUI.SetTeam(Singleton<DataManager>.I.teamManager.PlayerTeam, false);

            // The match must be generated before the title and enemy team are read below, since
            // both come from it.
            Singleton<DataManager>.I.matchManager.GenerateCurrentMatch();

            uiChallangeTitle.SetChallangeTitle(Singleton<DataManager>.I.matchManager.MatchTitle);

            enemyTeamUI.SetTeam(Singleton<DataManager>.I.matchManager.EnemyTeam, true);

            if (Singleton<DataManager>.I.matchManager.MatchConfig.MatchType == MatchType.Challenge)
            {
                // Challenge matches also open the challenge screen, which shows the same title.
                MonoSingleton<UIManager>.I.ShowMenu(UIMenuType.ChallengeScreen, playSFX: false);         
            }

            // Taken off first, so the handler is subscribed once however often the screen opens.
            uiMatchDifficulty.onDifficultyChange -= HandleMatchConditionsUpdate;
            uiMatchDifficulty.onDifficultyChange += HandleMatchConditionsUpdate;

            SetPreMatchInfoVisible(true);

            bool isTraining = Singleton<DataManager>.I.matchManager.MatchConfig.MatchType == MatchType.Training;
            bool isChallenge = Singleton<DataManager>.I.matchManager.MatchConfig.MatchType == MatchType.Challenge;

            // Difficulty selection shows only for match types other than Training and Challenge;
            // the tutorial button shows only for Training when the config does not disable the
            // tutorial.
            uiMatchDifficulty.gameObject.SetActive(!isTraining && !isChallenge);   
            uiStartTutorialButton.gameObject.SetActive(isTraining && !ConfigManager.AppConfig.disableTutorial);
        }

        public void SetPreMatchInfoVisible(bool choice)
        {
            if (choice)
            {
                // Showing the info first regenerates and redraws the enemy team, so it matches the
                // current difficulty.
                HandleMatchConditionsUpdate();
            }

            // Enemy cards are made non-interactive in both cases, including when they are about to
            // be hidden.
            DisableEnemyInteractability();

            enemyTeamUI.gameObject.SetActive(choice);
            optionsUI.gameObject.SetActive(choice);
            buttonsUI.gameObject.SetActive(choice);
            backButton.SetEnabled(choice, false);
        }

        public void OnUnitSelected(UIUnitButton.UnitPosition position, string itemKey)
        {
            // While team management is open, UIUnitButton already sends the click there directly,
            // so returning here keeps the click from being handled twice.
            if (MonoSingleton<UITeamManagement>.I != null && MonoSingleton<UITeamManagement>.I.IsOpen)
            {
                // Ignore clicks from Manage Team screen...
                return;
            }

            // Only team-position clicks act here; list-position clicks do nothing.
            switch (position)
            {
                case UIUnitButton.UnitPosition.Team:
                    MonoSingleton<UIManager>.I.ShowMenu(UIMenuType.ManageTeam, playSFX: false);
                    // The click goes through a coroutine that waits while team management is
                    // moving, such as during its enter animation, then replays it there so the
                    // clicked unit is selected.
                    MonoSingleton<UITeamManagement>.I.OnUnitSelected_WaitForOpen(position, itemKey);
                    break;
            }
        }

        private void HandleMatchConditionsUpdate()
        {
            // Regenerates the enemy team, redraws every enemy card and the team level, then turns
            // the card buttons off again, because RefreshState fetches each card anew.
            Singleton<DataManager>.I.matchManager.RefreshEnemyTeam();
            enemyTeamUI.RefreshStateAll();
            DisableEnemyInteractability();
        }

        void DisableEnemyInteractability()
        {
            foreach (UIUnitButton button in enemyTeamUI.Buttons)
            {
                // Every Button component on the unit button's object or beneath it is turned off.
                Button[] childButtons = button.GetComponentsInChildren<Button>();
                foreach (Button b in childButtons)
                {
                    b.interactable = false;
                }
            }
        }
    }
}
